/*
 * Reads a binary PFM metrics stream into a Type1FontMetrics record. Parse reads the fixed header
 * first, then seeks to the extended metrics, the name and the width table at offsets taken from
 * that header. It maps selected fields onto ascender, cap height, descender, x-height, italic
 * angle, bounding box and per-code widths. One reader is shared across all these reads, so the
 * stream must support seeking.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads a binary font metrics file into Type1FontMetrics; the address is used only to derive a
    /// font name when the file has none.
    /// </summary>
    internal class PfmParser
    {
        /// <summary>
        /// Path given at construction. Parse calls string methods on it in the name fallback, so it
        /// must not be null when that fallback runs.
        /// </summary>
        protected string fileName;

        internal PfmParser(string filePath)
        {
            this.fileName = filePath;
        }

        /// <summary>
        /// Order matters: the header supplies the offsets for the extended metrics, name and widths
        /// blocks, and each reader seeks to its own offset.
        /// </summary>
        internal Type1FontMetrics Parse(Stream stream)
        {
            // The same reader serves every section. The header is read from the stream's current
            // position without a seek, so the stream must start at the beginning of the file.
            LittleEndianFieldReader reader = new LittleEndianFieldReader(stream);

            PfmHeader header = ReadHeader(reader);
            // The header offsets are 32-bit unsigned values widened to long for Seek.
            PartitionEventArgs extendedMetrics = ReadExtendedMetrics(reader, (long)header.dfExtMetricsOffset);
            string fontName = ReadName(reader, (long)header.dfDriverInfo);
            int nameStart;
            int nameEnd;
            // An empty stored name falls back to the file name without directory or extension,
            // e.g. "C:\\f\\Arial.pfm" gives "Arial".
            if (fontName == "")
            {
                nameStart = this.fileName.LastIndexOf("\\");
                nameStart = (nameStart == -1) ? 0 : (nameStart + 1);
                nameEnd = this.fileName.LastIndexOf(".");
                // A dot that sits before the last backslash belongs to a directory, so the name
                // runs to the end of the address.
                nameEnd = (nameEnd < nameStart) ? this.fileName.Length : nameEnd;
                fontName = this.fileName.Substring(nameStart, nameEnd - nameStart);
            }
            // dfFirstChar and dfLastChar are bytes, so the width range always lies within 0..255
            // and fits PdfType1Font's 256-entry table.
            int[] widths = ReadWidths(reader, (long)header.dfExtentTable, header.dfFirstChar, header.dfLastChar);
            Type1FontMetrics metrics = new Type1FontMetrics();
            metrics.FontName = fontName;
            // Low bit of rootContainer set, or two equal header values, selects the -20 left bound
            // instead of -100.
            metrics.IsFixedPitch = ((header.dfPitchAndFamily & 1) == 1 || header.dfAvgWidth == header.dfMaxWidth);
            metrics.Ascender = header.dfAscent;
            metrics.CapHeight = extendedMetrics.dsTechnology;
            metrics.Descender = extendedMetrics.dsPassthrough;
            // Box example: fixed pitch, dsPassthrough 200, dfMaxWidth 600 and dfAscent 800 give
            // {-20, -205, 610, 805}. The descender field is read unsigned, so it is negated here
            // to form the lower bound.
            metrics.FontBBox = new double[] {
                metrics.IsFixedPitch ? -20 : -100,
                -(extendedMetrics.dsPassthrough + 5),
                header.dfMaxWidth + 10,
                header.dfAscent + 5
            };

            // idHandle is read in tenths, so a stored 120 becomes 12.0.
            metrics.ItalicAngle = ((float)extendedMetrics.dsLogPixelsX) / 10;
            // StdVW is a fixed 80 for every PFM font and is not read from the file; PdfType1Font
            // writes it as StemV.
            metrics.StdVW = 80;
            metrics.XHeight = extendedMetrics.dsClip;
            metrics.FirstChar = header.dfFirstChar;
            metrics.LastChar = header.dfLastChar;
            double spaceWidth = 0;
            // The loop covers firstChar..lastChar inclusive, matching the widths array length;
            // codes outside that range keep their default widths.
            for (int charCode = header.dfFirstChar; charCode <= header.dfLastChar; charCode++)
            {
                // CharWidths gets one entry per code in the range. PdfType1Font gives every code
                // without an entry the SpaceWidth set below.
                metrics.CharWidths[charCode] = widths[charCode - header.dfFirstChar];
                // The width of code 32 is kept separately; it stays 0 when the range does not
                // include 32.
                if (charCode == 32)
                {
                    spaceWidth = widths[charCode - header.dfFirstChar];
                }
            }
            metrics.SpaceWidth = spaceWidth;
            return metrics;
        }

        /// <summary>
        /// Field order and sizes follow the file layout exactly; reordering any read shifts every
        /// later field.
        /// </summary>
        private PfmHeader ReadHeader(BinaryFieldReader reader)
        {
            // Reads run sequentially from the current position; every field width must match the
            // file, because one wrong size shifts all the offsets that Parse later seeks to.
            PfmHeader header = new PfmHeader();
            header.dfVersion = reader.ReadUInt16();
            header.dfSize = reader.ReadUInt32();
            header.dfCopyright = reader.ReadBytes(60);
            header.dfType = reader.ReadUInt16();
            header.dfPoints = reader.ReadUInt16();
            header.dfVertRes = reader.ReadUInt16();
            header.dfHorizRes = reader.ReadUInt16();
            header.dfAscent = reader.ReadUInt16();
            header.dfInternalLeading = reader.ReadUInt16();
            header.dfExternalLeading = reader.ReadUInt16();
            header.dfItalic = (byte)reader.ReadByte();
            header.dfUnderline = (byte)reader.ReadByte();
            header.dfStrikeOut = (byte)reader.ReadByte();
            header.dfWeight = reader.ReadUInt16();
            header.dfCharSet = (byte)reader.ReadByte();
            header.dfPixWidth = reader.ReadUInt16();
            header.dfPixHeight = reader.ReadUInt16();
            header.dfPitchAndFamily = (byte)reader.ReadByte();
            header.dfAvgWidth = reader.ReadUInt16();
            header.dfMaxWidth = reader.ReadUInt16();
            header.dfFirstChar = (byte)reader.ReadByte();
            header.dfLastChar = (byte)reader.ReadByte();
            header.dfDefaultChar = (byte)reader.ReadByte();
            header.dfBreakChar = (byte)reader.ReadByte();
            header.dfWidthBytes = reader.ReadUInt16();
            header.dfDevice = reader.ReadUInt32();
            header.dfFace = reader.ReadUInt32();
            header.dfBitsPointer = reader.ReadUInt32();
            header.dfBitsOffset = reader.ReadUInt32();
            header.dfSizeFields = reader.ReadUInt16();
            // dfExtMetricsOffset, dfExtentTable and dfDriverInfo are the offsets Parse later seeks
            // to.
            header.dfExtMetricsOffset = reader.ReadUInt32();
            header.dfExtentTable = reader.ReadUInt32();
            header.dfOriginTable = reader.ReadUInt32();
            header.dfPairKernTable = reader.ReadUInt32();
            header.dfTrackKernTable = reader.ReadUInt32();
            header.dfDriverInfo = reader.ReadUInt32();
            return header;
        }

        /// <summary>
        /// Seeks absolutely, so the reader position left by earlier reads does not matter.
        /// </summary>
        private PartitionEventArgs ReadExtendedMetrics(BinaryFieldReader reader, long offset)
        {
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);

            PartitionEventArgs extendedMetrics = new PartitionEventArgs();
            // Fields up to dsPassthrough are read unsigned and the rest signed, so dsLogPixelsX
            // can carry a negative italic angle.
            extendedMetrics.dsVersion = reader.ReadUInt16();
            // Skips a fixed 12-byte block to keep the later fields aligned.
            extendedMetrics.dsDriverName = reader.ReadBytes(12);
            extendedMetrics.dsTechnology = reader.ReadUInt16();
            extendedMetrics.dsClip = reader.ReadUInt16();
            extendedMetrics.dsClip2 = reader.ReadUInt16();
            extendedMetrics.dsPassthrough = reader.ReadUInt16();
            extendedMetrics.dsLogPixelsX = reader.ReadInt16();
            extendedMetrics.dsLogPixelsY = reader.ReadInt16();
            extendedMetrics.dsLogPoints = reader.ReadInt16();
            extendedMetrics.dsBitsPerPel = reader.ReadInt16();
            extendedMetrics.dsPelsWidth = reader.ReadInt16();
            extendedMetrics.dsPelsHeight = reader.ReadInt16();
            extendedMetrics.dsPolygonalCaps = reader.ReadInt16();
            return extendedMetrics;
        }

        /// <summary>
        /// The name is a zero-terminated string in a 256-byte block; with no terminator all 256
        /// bytes are used.
        /// </summary>
        private string ReadName(BinaryFieldReader reader, long offset)
        {
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);

            byte[] nameBytes = reader.ReadBytes(256);
            int length;
            for (length = 0; length < 256; length++)
            {
                if (nameBytes[length] == 0)
                {
                    break;
                }
            }

            // Only the bytes before the terminator are decoded, with the shared single-byte
            // encoding; a zero first byte gives an empty name, which triggers the path fallback in
            // Parse.
            return SingleByteEncoding.Shared.Decode(nameBytes, 0, length);
        }

        /// <summary>
        /// Reads lastChar - firstChar + 1 widths in code order, starting at offset. Example:
        /// firstChar 32 and lastChar 255 read 224 values, and widths[0] belongs to code 32.
        /// </summary>
        private int[] ReadWidths(BinaryFieldReader reader, long offset, byte firstChar, byte lastChar)
        {
            int[] widths;
            // lastChar below firstChar gives a negative length and the allocation throws.
            widths = new int[lastChar - firstChar + 1];
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
            for (int i = 0; i < widths.Length; i++)
            {
                // Each 16-bit unsigned width is widened to int, so values range from 0 to 65535.
                widths[i] = reader.ReadUInt16();
            }

            return widths;
        }
    }
}
