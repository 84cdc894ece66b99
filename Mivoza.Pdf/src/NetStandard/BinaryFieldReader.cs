using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads the binary fields of an image or font file (TIFF, GIF, PFM) from a stream in the
    /// byte order of the derived class.
    /// </summary>
    internal abstract class BinaryFieldReader
    {
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[4];

        protected BinaryFieldReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// The stream read from.
        /// </summary>
        internal Stream BaseStream
        {
            get { return stream; }
        }

        /// <summary>
        /// True when the most significant byte comes first.
        /// </summary>
        protected abstract bool BigEndian { get; }

        /// <summary>
        /// Reads a signed 16-bit value.
        /// </summary>
        internal short ReadInt16()
        {
            return (short)Read(2);
        }

        /// <summary>
        /// Reads an unsigned 16-bit value.
        /// </summary>
        internal ushort ReadUInt16()
        {
            return (ushort)Read(2);
        }

        /// <summary>
        /// Reads an unsigned 32-bit value.
        /// </summary>
        internal uint ReadUInt32()
        {
            return Read(4);
        }

        /// <summary>
        /// Reads a signed 32-bit value.
        /// </summary>
        internal int ReadInt32()
        {
            return (int)Read(4);
        }

        /// <summary>
        /// Reads one byte, or -1 at the end of the stream.
        /// </summary>
        internal int ReadByte()
        {
            return stream.ReadByte();
        }

        /// <summary>
        /// Reads count bytes (fewer at the end of the stream, the rest left zero).
        /// </summary>
        internal byte[] ReadBytes(int count)
        {
            byte[] data = new byte[count];
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(data, total, count - total);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
            return data;
        }

        private uint Read(int size)
        {
            int total = 0;
            while (total < size)
            {
                int read = stream.Read(buffer, total, size - total);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                total += read;
            }
            uint value = 0;
            for (int i = 0; i < size; i++)
            {
                int index = BigEndian ? i : size - 1 - i;
                value = (value << 8) | buffer[index];
            }
            return value;
        }
    }

    /// <summary>
    /// Reads little-endian ("II") fields.
    /// </summary>
    internal class LittleEndianFieldReader : BinaryFieldReader
    {
        internal LittleEndianFieldReader(Stream stream)
            : base(stream)
        {
        }

        protected override bool BigEndian
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Reads big-endian ("MM") fields.
    /// </summary>
    internal class BigEndianFieldReader : BinaryFieldReader
    {
        internal BigEndianFieldReader(Stream stream)
            : base(stream)
        {
        }

        protected override bool BigEndian
        {
            get { return true; }
        }
    }
}
