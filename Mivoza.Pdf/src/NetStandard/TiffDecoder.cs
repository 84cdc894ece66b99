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

        internal void Initialize(Stream stream, long previousAddress, bool outputMap, bool containerSet)
        {
            BinaryFieldReader bitmapProvider = null;

            byte firstByte = (byte)stream.ReadByte();
            byte secondByte = (byte)stream.ReadByte();

            if (firstByte == 0x49 && secondByte == 0x49) bitmapProvider = new LittleEndianFieldReader(stream);
            else if (firstByte == 0x4D && secondByte == 0x4D) bitmapProvider = new BigEndianFieldReader(stream);
            else throw new TiffDecodeException("Invalid TIFF marker, unknown byte order");

            int marker = bitmapProvider.ReadInt16();
            if (marker != 42) throw new TiffDecodeException(string.Format("Invalid TIFF marker, expected value 42, actual value: {0}", marker));

            HashSet<long> visitedOffsets = new HashSet<long>();
            while (true)
            {
                uint nextIFDOffset = bitmapProvider.ReadUInt32();

                if (nextIFDOffset <= 0) break;
                if ((previousAddress + nextIFDOffset) >= stream.Length) break;
                if (!visitedOffsets.Add(previousAddress + nextIFDOffset)) break;

                stream.Seek(previousAddress + nextIFDOffset, System.IO.SeekOrigin.Begin);

                short entriesCount = bitmapProvider.ReadInt16();
                if (entriesCount < 0) break;

                TiffFrame entryReader = new TiffFrame(bitmapProvider, !outputMap);
                this.frames.Add(entryReader);

                while (entriesCount > 0)
                {
                    TiffDirectoryEntry entry = ReadEntry(bitmapProvider);
                    if (entry == null) break;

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

            if (outputMap)
            {
                foreach (TiffFrame item in this.frames)
                {
                    item.ReadImageData();
                }
            }

            if (containerSet)
            {
                foreach (TiffFrame item in this.frames)
                {
                    item.ReadColorMap();
                }
            }
        }

        TiffDirectoryEntry ReadEntry(BinaryFieldReader address)
        {
            ushort dialogItemFilter = address.ReadUInt16();
            if (dialogItemFilter <= 0) return null;


            TiffFieldType entryType = (TiffFieldType)address.ReadInt16();
            int itemCount = address.ReadInt32();

            uint offsetOrValue = 0;
            if ((entryType == TiffFieldType.Short) && (itemCount == 1))
            {
                offsetOrValue = address.ReadUInt16();
                address.ReadInt16();
            }
            else offsetOrValue = address.ReadUInt32();

            TiffDirectoryEntry entry = new TiffDirectoryEntry();
            entry.Tag = (TiffTag)dialogItemFilter;
            entry.FieldType = entryType;

            entry.ValueOrOffset = offsetOrValue;
            entry.Count = itemCount;

            if (entryType == TiffFieldType.Rational)
            {
                long originalPosition = address.BaseStream.Position;
                address.BaseStream.Seek(offsetOrValue, System.IO.SeekOrigin.Begin);
                uint baseWidth = address.ReadUInt32();
                uint baseHeight = address.ReadUInt32();
                address.BaseStream.Position = originalPosition;
                if (baseHeight != 0) entry.RationalValue = (double)baseWidth / (double)baseHeight;
            }

            return entry;
        }
    }
}
