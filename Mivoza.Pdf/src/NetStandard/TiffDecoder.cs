/*
 * Walks the TIFF image file directory chain and builds one TiffFrame per directory, storing every
 * entry in that frame's tag dictionary. The two-byte marker picks a little- or big-endian field
 * reader that all frames share, so every later seek moves the same stream. After the chain is
 * read, each frame resolves bits per sample and extra samples, then optionally loads image data
 * and the colour map.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Imaging.Tiff;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class TiffDecoder
    {
		List<TiffFrame> frames;
        internal TiffDecoder()
        {
			frames = new List<TiffFrame>();
        }

        internal List<TiffFrame> Frames
        {
            get
            {
                return frames;
            }
        }


        internal void Initialize(Stream stream)
        {
            Initialize(stream, 0L, true, true);
        }

        internal void Initialize(Stream stream, long baseOffset, bool readImageData, bool readColorMap)
        {
            BinaryFieldReader bitmapProvider = null;

            // Bytes 0x49 0x49 ("II") mean little-endian and 0x4D 0x4D ("MM") mean big-endian, as
            // in the TIFF header. Anything else is rejected.
            byte firstByte = (byte)stream.ReadByte();
            byte secondByte = (byte)stream.ReadByte();

            if (firstByte == 0x49 && secondByte == 0x49) bitmapProvider = new LittleEndianFieldReader(stream);
            else if (firstByte == 0x4D && secondByte == 0x4D) bitmapProvider = new BigEndianFieldReader(stream);
            else throw new TiffDecodeException("Invalid TIFF marker, unknown byte order");

            int marker = bitmapProvider.ReadInt16();
            if (marker != 42) throw new TiffDecodeException(string.Format("Invalid TIFF marker, expected value 42, actual value: {0}", marker));

            // An offset that was already visited ends the walk, so a directory that links back to
            // an earlier one cannot loop forever.
            HashSet<long> visitedOffsets = new HashSet<long>();
            while (true)
            {
                // The first pass reads the header's first-directory offset. Later passes read the
                // link that follows the previous directory's entries, from wherever the entry loop
                // left the stream.
                uint nextIFDOffset = bitmapProvider.ReadUInt32();

                if (nextIFDOffset <= 0) break;
                if ((baseOffset + nextIFDOffset) >= stream.Length) break;
                if (!visitedOffsets.Add(baseOffset + nextIFDOffset)) break;

                stream.Seek(baseOffset + nextIFDOffset, System.IO.SeekOrigin.Begin);

                short entriesCount = bitmapProvider.ReadInt16();
                // The count is read as signed 16-bit, so counts above 32767 come out negative and
                // stop the walk.
                if (entriesCount < 0) break;

                TiffFrame entryReader = new TiffFrame(bitmapProvider, !readImageData);
                this.frames.Add(entryReader);

                while (entriesCount > 0)
                {
                    TiffDirectoryEntry entry = ReadEntry(bitmapProvider);
                    if (entry == null) break;

                    // A repeated tag overwrites the earlier entry.
                    entryReader.TagList[entry.Tag] = entry;

                    entriesCount--;
                }
            }

            foreach (TiffFrame item in this.frames)
            {
                item.ReadBitsPerSample();
            }

            foreach (TiffFrame item in this.frames)
            {
                item.ReadExtraSamples();
            }

            if (readImageData)
            {
                foreach (TiffFrame item in this.frames)
                {
                    item.ReadImageData();
                }
            }

            if (readColorMap)
            {
                foreach (TiffFrame item in this.frames)
                {
                    item.ReadColorMap();
                }
            }
        }

        /// <summary>
        /// Reads one 12-byte entry: tag, field type, item count and a 4-byte value-or-offset field.
        /// A tag of 0 returns null, which ends the directory early. Only a single Short keeps just
        /// its first two bytes and skips the padding; every other entry keeps all four bytes,
        /// whether they hold a value or an offset.
        /// </summary>
        TiffDirectoryEntry ReadEntry(BinaryFieldReader reader)
        {
            ushort dialogItemFilter = reader.ReadUInt16();
            if (dialogItemFilter <= 0) return null;


            TiffFieldType entryType = (TiffFieldType)reader.ReadInt16();
            int itemCount = reader.ReadInt32();

            uint offsetOrValue = 0;
            if ((entryType == TiffFieldType.Short) && (itemCount == 1))
            {
                offsetOrValue = reader.ReadUInt16();
                reader.ReadInt16();
            }
            else offsetOrValue = reader.ReadUInt32();

            TiffDirectoryEntry entry = new TiffDirectoryEntry();
            entry.Tag = (TiffTag)dialogItemFilter;
            entry.FieldType = entryType;

            entry.ValueOrOffset = offsetOrValue;
            entry.Count = itemCount;

            // Rationals are stored elsewhere as numerator then denominator. The reader seeks
            // there, reads both and restores its position so the next entry is read in place. For
            // example, 300 and 1 give 300.0, and a zero denominator leaves RationalValue unset.
            if (entryType == TiffFieldType.Rational)
            {
                long originalPosition = reader.BaseStream.Position;
                reader.BaseStream.Seek(offsetOrValue, System.IO.SeekOrigin.Begin);
                uint baseWidth = reader.ReadUInt32();
                uint baseHeight = reader.ReadUInt32();
                reader.BaseStream.Position = originalPosition;
                if (baseHeight != 0) entry.RationalValue = (double)baseWidth / (double)baseHeight;
            }

            return entry;
        }
    }
}
