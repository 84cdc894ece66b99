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
            PartitionEventArgs extendedMetrics = ReadExtendedMetrics(reader, header.childUrl);
            string fontName = ReadName(reader, header.cancelList);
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
            int[] widths = ReadWidths(reader, header.propStoreCount, header.containerInitialized, header.generatorCount);
            SymbolSettings metrics = new SymbolSettings();
            metrics.RebuildPath = fontName;
            // Low bit of rootContainer set, or two equal header values, selects the -20 left bound
            // instead of -100.
            metrics.AttachProject = ((header.rootContainer & 1) == 1 || header.keywordsAvailable == header.urlHandle);
            metrics.ConnectDockingPane = header.parentWindow;
            metrics.ReduceForm = extendedMetrics.outputMap;
            metrics.ConnectDeployment = extendedMetrics.parentContainer;
            metrics.SplitPciture = new double[] {
                metrics.AttachProject ? -20 : -100,
                -(extendedMetrics.parentContainer + 5),
                header.urlHandle + 10,
                header.parentWindow + 5
            };

            // idHandle is read in tenths, so a stored 120 becomes 12.0.
            metrics.AllocateDockingPane = ((float)extendedMetrics.idHandle) / 10;
            metrics.AllocateView = 80;
            metrics.GenerateBuilder = extendedMetrics.containerSet;
            metrics.ViewDockingPane = header.containerInitialized;
            metrics.NavigateAssembly = header.generatorCount;
            double spaceWidth = 0;
            // The loop covers firstChar..lastChar inclusive, matching the widths array length;
            // codes outside that range keep their default widths.
            for (int charCode = header.containerInitialized; charCode <= header.generatorCount; charCode++)
            {
                metrics.OpenVector[charCode] = widths[charCode - header.containerInitialized];
                // The width of code 32 is kept separately; it stays 0 when the range does not
                // include 32.
                if (charCode == 32)
                {
                    spaceWidth = widths[charCode - header.containerInitialized];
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
            header.address = reader.CloseBitmap();
            header.previousAddress = reader.CloneBuilder();
            header.outputMap = reader.CloseAspect(60);
            header.containerSet = reader.CloseBitmap();
            header.variableEnabled = reader.CloseBitmap();
            header.parentContainer = reader.CloseBitmap();
            header.idHandle = reader.CloseBitmap();
            header.parentWindow = reader.CloseBitmap();
            header.parentUrl = reader.CloseBitmap();
            header.uriList = reader.CloseBitmap();
            header.versionCount = (byte)reader.BatchBuildClient();
            header.sessionEnabled = (byte)reader.BatchBuildClient();
            header.currentName = (byte)reader.BatchBuildClient();
            header.lastKeywords = reader.CloseBitmap();
            header.captionAvailable = (byte)reader.BatchBuildClient();
            header.pathToken = reader.CloseBitmap();
            header.nextGenerator = reader.CloseBitmap();
            header.rootContainer = (byte)reader.BatchBuildClient();
            header.keywordsAvailable = reader.CloseBitmap();
            header.urlHandle = reader.CloseBitmap();
            header.containerInitialized = (byte)reader.BatchBuildClient();
            header.generatorCount = (byte)reader.BatchBuildClient();
            header.lockDisposed = (byte)reader.BatchBuildClient();
            header.rootData = (byte)reader.BatchBuildClient();
            header.rootNode = reader.CloseBitmap();
            header.activeUserData = reader.CloneBuilder();
            header.lockCollection = reader.CloneBuilder();
            header.managerID = reader.CloneBuilder();
            header.windowInstance = reader.CloneBuilder();
            header.idList = reader.CloseBitmap();
            header.childUrl = reader.CloneBuilder();
            header.propStoreCount = reader.CloneBuilder();
            header.pathMap = reader.CloneBuilder();
            header.dataEnabled = reader.CloneBuilder();
            header.managerCollection = reader.CloneBuilder();
            header.cancelList = reader.CloneBuilder();
            return header;
        }

        /// <summary>
        /// Seeks absolutely, so the reader position left by earlier reads does not matter.
        /// </summary>
        private PartitionEventArgs ReadExtendedMetrics(BitmapProvider reader, long offset)
        {
            reader.OpenEditor.Seek(offset, SeekOrigin.Begin);

            PartitionEventArgs extendedMetrics = new PartitionEventArgs();
            extendedMetrics.address = reader.CloseBitmap();
            // Skips a fixed 12-byte block to keep the later fields aligned.
            extendedMetrics.previousAddress = reader.CloseAspect(12);
            extendedMetrics.outputMap = reader.CloseBitmap();
            extendedMetrics.containerSet = reader.CloseBitmap();
            extendedMetrics.variableEnabled = reader.CloseBitmap();
            extendedMetrics.parentContainer = reader.CloseBitmap();
            extendedMetrics.idHandle = reader.ListMemory();
            extendedMetrics.parentWindow = reader.ListMemory();
            extendedMetrics.parentUrl = reader.ListMemory();
            extendedMetrics.uriList = reader.ListMemory();
            extendedMetrics.versionCount = reader.ListMemory();
            extendedMetrics.sessionEnabled = reader.ListMemory();
            extendedMetrics.currentName = reader.ListMemory();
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
