// Small replacement for the NBT (named binary tag) library that Cyrinor.Engine.Acquisition's disk cache
// uses: the members it calls, plus Load to read a saved document back. Tags are written in the NBT binary
// layout (big-endian, uncompressed): a named root compound holding int, int-array and compound tags.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NBT
{
    public abstract class Tag
    {
        const byte TAG_END = 0, TAG_INT = 3, TAG_INT_ARRAY = 11, TAG_COMPOUND = 10;

        public string Name { get; private set; }

        protected Tag(string name)
        {
            Name = name;
        }

        internal void Write(Stream s)
        {
            s.WriteByte(this is TagInt ? TAG_INT : this is TagIntArray ? TAG_INT_ARRAY : TAG_COMPOUND);
            var name = Encoding.UTF8.GetBytes(Name);
            WriteUInt16(s, (ushort)name.Length);
            s.Write(name, 0, name.Length);
            if (this is TagInt i)
            {
                WriteInt32(s, i.Value);
            }
            else if (this is TagIntArray a)
            {
                WriteInt32(s, a.Value.Length);
                foreach (var v in a.Value) WriteInt32(s, v);
            }
            else
            {
                foreach (var child in ((TagCompound)this).Value) child.Write(s);
                s.WriteByte(TAG_END);
            }
        }

        /// <summary>
        /// Reads one named tag, or null at the end of a compound.
        /// </summary>
        internal static Tag Read(Stream s)
        {
            int type = s.ReadByte();
            if (type == TAG_END) return null;
            var name = Encoding.UTF8.GetString(ReadBytes(s, ReadUInt16(s)));
            switch (type)
            {
                case TAG_INT:
                    return new TagInt(name, ReadInt32(s));
                case TAG_INT_ARRAY:
                    var values = new int[ReadInt32(s)];
                    for (int k = 0; k < values.Length; k++) values[k] = ReadInt32(s);
                    return new TagIntArray(name, values);
                case TAG_COMPOUND:
                    var dict = new TagDictionary();
                    for (Tag child; (child = Read(s)) != null;) dict.Add(child);
                    return new TagCompound(name, dict);
                default:
                    // Only int, int-array and compound tags can be read here. The NBT format also
                    // defines byte, short, long, float, double, string, list and byte- and
                    // long-array tags, which a full NBT reader accepts; this one throws
                    // InvalidDataException for them.
                    throw new InvalidDataException("unknown NBT tag type " + type);
            }
        }

        static void WriteUInt16(Stream s, ushort v)
        {
            var b = new byte[2];
            BinaryPrimitives.WriteUInt16BigEndian(b, v);
            s.Write(b, 0, 2);
        }

        static void WriteInt32(Stream s, int v)
        {
            var b = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(b, v);
            s.Write(b, 0, 4);
        }

        static byte[] ReadBytes(Stream s, int count)
        {
            var b = new byte[count];
            s.ReadExactly(b, 0, count);
            return b;
        }

        static ushort ReadUInt16(Stream s) { return BinaryPrimitives.ReadUInt16BigEndian(ReadBytes(s, 2)); }
        static int ReadInt32(Stream s) { return BinaryPrimitives.ReadInt32BigEndian(ReadBytes(s, 4)); }
    }

    public class TagInt : Tag
    {
        public int Value { get; set; }
        public TagInt(string name, int value) : base(name) { Value = value; }
    }

    public class TagIntArray : Tag
    {
        public int[] Value { get; set; }
        public TagIntArray(string name, int[] value) : base(name) { Value = value; }
    }

    public class TagCompound : Tag
    {
        public TagDictionary Value { get; set; }
        public TagCompound(string name) : this(name, new TagDictionary()) { }
        public TagCompound(string name, TagDictionary value) : base(name) { Value = value; }
    }

    /// <summary>
    /// The named tags of a compound, in the order they were added.
    /// </summary>
    public class TagDictionary : IEnumerable<Tag>
    {
        readonly List<Tag> _tags = new List<Tag>();

        public Tag this[string name] { get { return _tags.Find(t => t.Name == name); } }

        public void Add(Tag tag) { _tags.Add(tag); }
        public void Add(string name, int value) { _tags.Add(new TagInt(name, value)); }
        public void Add(string name, int[] value) { _tags.Add(new TagIntArray(name, value)); }

        public IEnumerator<Tag> GetEnumerator() { return _tags.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class NbtDocument
    {
        public TagCompound DocumentRoot { get; private set; }

        public NbtDocument(TagCompound root)
        {
            DocumentRoot = root;
        }

        public void Save(Stream stream)
        {
            DocumentRoot.Write(stream);
        }

        public static NbtDocument Load(Stream stream)
        {
            return new NbtDocument((TagCompound)Tag.Read(stream));
        }
    }
}
