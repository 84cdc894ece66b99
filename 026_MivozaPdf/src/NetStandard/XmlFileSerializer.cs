using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads a binary font metrics file into SymbolSettings; the address is used only to derive a
    /// font name when the file has none.
    /// </summary>
    internal class XmlFileSerializer
    {
        protected string address;

        internal XmlFileSerializer(string address)
        {
            this.address = address;
        }

        /// <summary>
        /// Order matters: the header supplies the offsets for the extended metrics, name and widths
        /// blocks, and each reader seeks to its own offset.
        /// </summary>
        internal SymbolSettings JoinResource(Stream stream)
        {
            FormToken reader = new FormToken(stream);

            ResourceFactory header = ReadHeader(reader);
            PartitionEventArgs extendedMetrics = ReadExtendedMetrics(reader, (long)header.dfExtMetricsOffset);
            string fontName = ReadName(reader, (long)header.dfDriverInfo);
            int nameStart;
            int nameEnd;
            // An empty stored name falls back to the file name without directory or extension,
            // e.g. "C:\\f\\Arial.pfm" gives "Arial".
            if (fontName == "")
            {
                nameStart = this.address.LastIndexOf("\\");
                nameStart = (nameStart == -1) ? 0 : (nameStart + 1);
                nameEnd = this.address.LastIndexOf(".");
                // A dot that sits before the last backslash belongs to a directory, so the name
                // runs to the end of the address.
                nameEnd = (nameEnd < nameStart) ? this.address.Length : nameEnd;
                fontName = this.address.Substring(nameStart, nameEnd - nameStart);
            }
            int[] widths = ReadWidths(reader, (long)header.dfExtentTable, header.dfFirstChar, header.dfLastChar);
            SymbolSettings metrics = new SymbolSettings();
            metrics.RebuildPath = fontName;
            // Low bit of rootContainer set, or two equal header values, selects the -20 left bound
            // instead of -100.
            metrics.AttachProject = ((header.dfPitchAndFamily & 1) == 1 || header.dfAvgWidth == header.dfMaxWidth);
            metrics.ConnectDockingPane = header.dfAscent;
            metrics.ReduceForm = extendedMetrics.dsTechnology;
            metrics.ConnectDeployment = extendedMetrics.dsPassthrough;
            metrics.SplitPciture = new double[] {
                metrics.AttachProject ? -20 : -100,
                -(extendedMetrics.dsPassthrough + 5),
                header.dfMaxWidth + 10,
                header.dfAscent + 5
            };

            // idHandle is read in tenths, so a stored 120 becomes 12.0.
            metrics.AllocateDockingPane = ((float)extendedMetrics.dsLogPixelsX) / 10;
            metrics.AllocateView = 80;
            metrics.GenerateBuilder = extendedMetrics.dsClip;
            metrics.ViewDockingPane = header.dfFirstChar;
            metrics.NavigateAssembly = header.dfLastChar;
            double spaceWidth = 0;
            // The loop covers firstChar..lastChar inclusive, matching the widths array length;
            // codes outside that range keep their default widths.
            for (int charCode = header.dfFirstChar; charCode <= header.dfLastChar; charCode++)
            {
                metrics.OpenVector[charCode] = widths[charCode - header.dfFirstChar];
                // The width of code 32 is kept separately; it stays 0 when the range does not
                // include 32.
                if (charCode == 32)
                {
                    spaceWidth = widths[charCode - header.dfFirstChar];
                }
            }
            metrics.RemoveFile = spaceWidth;
            return metrics;
        }

        /// <summary>
        /// Field order and sizes follow the file layout exactly; reordering any read shifts every
        /// later field.
        /// </summary>
        private ResourceFactory ReadHeader(BitmapProvider reader)
        {
            ResourceFactory header = new ResourceFactory();
            header.dfVersion = reader.CloseBitmap();
            header.dfSize = reader.CloneBuilder();
            header.dfCopyright = reader.CloseAspect(60);
            header.dfType = reader.CloseBitmap();
            header.dfPoints = reader.CloseBitmap();
            header.dfVertRes = reader.CloseBitmap();
            header.dfHorizRes = reader.CloseBitmap();
            header.dfAscent = reader.CloseBitmap();
            header.dfInternalLeading = reader.CloseBitmap();
            header.dfExternalLeading = reader.CloseBitmap();
            header.dfItalic = (byte)reader.BatchBuildClient();
            header.dfUnderline = (byte)reader.BatchBuildClient();
            header.dfStrikeOut = (byte)reader.BatchBuildClient();
            header.dfWeight = reader.CloseBitmap();
            header.dfCharSet = (byte)reader.BatchBuildClient();
            header.dfPixWidth = reader.CloseBitmap();
            header.dfPixHeight = reader.CloseBitmap();
            header.dfPitchAndFamily = (byte)reader.BatchBuildClient();
            header.dfAvgWidth = reader.CloseBitmap();
            header.dfMaxWidth = reader.CloseBitmap();
            header.dfFirstChar = (byte)reader.BatchBuildClient();
            header.dfLastChar = (byte)reader.BatchBuildClient();
            header.dfDefaultChar = (byte)reader.BatchBuildClient();
            header.dfBreakChar = (byte)reader.BatchBuildClient();
            header.dfWidthBytes = reader.CloseBitmap();
            header.dfDevice = reader.CloneBuilder();
            header.dfFace = reader.CloneBuilder();
            header.dfBitsPointer = reader.CloneBuilder();
            header.dfBitsOffset = reader.CloneBuilder();
            header.dfSizeFields = reader.CloseBitmap();
            header.dfExtMetricsOffset = reader.CloneBuilder();
            header.dfExtentTable = reader.CloneBuilder();
            header.dfOriginTable = reader.CloneBuilder();
            header.dfPairKernTable = reader.CloneBuilder();
            header.dfTrackKernTable = reader.CloneBuilder();
            header.dfDriverInfo = reader.CloneBuilder();
            return header;
        }

        /// <summary>
        /// Seeks absolutely, so the reader position left by earlier reads does not matter.
        /// </summary>
        private PartitionEventArgs ReadExtendedMetrics(BitmapProvider reader, long offset)
        {
            reader.OpenEditor.Seek(offset, SeekOrigin.Begin);

            PartitionEventArgs extendedMetrics = new PartitionEventArgs();
            extendedMetrics.dsVersion = reader.CloseBitmap();
            // Skips a fixed 12-byte block to keep the later fields aligned.
            extendedMetrics.dsDriverName = reader.CloseAspect(12);
            extendedMetrics.dsTechnology = reader.CloseBitmap();
            extendedMetrics.dsClip = reader.CloseBitmap();
            extendedMetrics.dsClip2 = reader.CloseBitmap();
            extendedMetrics.dsPassthrough = reader.CloseBitmap();
            extendedMetrics.dsLogPixelsX = reader.ListMemory();
            extendedMetrics.dsLogPixelsY = reader.ListMemory();
            extendedMetrics.dsLogPoints = reader.ListMemory();
            extendedMetrics.dsBitsPerPel = reader.ListMemory();
            extendedMetrics.dsPelsWidth = reader.ListMemory();
            extendedMetrics.dsPelsHeight = reader.ListMemory();
            extendedMetrics.dsPolygonalCaps = reader.ListMemory();
            return extendedMetrics;
        }

        /// <summary>
        /// The name is a zero-terminated string in a 256-byte block; with no terminator all 256
        /// bytes are used.
        /// </summary>
        private string ReadName(BitmapProvider reader, long offset)
        {
            reader.OpenEditor.Seek(offset, SeekOrigin.Begin);

            byte[] nameBytes = reader.CloseAspect(256);
            int length;
            for (length = 0; length < 256; length++)
            {
                if (nameBytes[length] == 0)
                {
                    break;
                }
            }

            return DriveSerializer.RebuildPath.ProcessSymbol(nameBytes, 0, length);
        }

        private int[] ReadWidths(BitmapProvider reader, long offset, byte firstChar, byte lastChar)
        {
            int[] widths;
            // lastChar below firstChar gives a negative length and the allocation throws.
            widths = new int[lastChar - firstChar + 1];
            reader.OpenEditor.Seek(offset, SeekOrigin.Begin);
            for (int i = 0; i < widths.Length; i++)
            {
                widths[i] = reader.CloseBitmap();
            }

            return widths;
        }
    }
}
