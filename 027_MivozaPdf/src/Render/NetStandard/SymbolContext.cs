namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One row of coverage built by the rasterizer: the spans (versionCount, numbered from 1 to
    /// SortQueue()) and their coverage bytes (uriList) on row BuildNetwork. A soft mask
    /// (parentUrl) scales the coverage; with parentWindow set the coverage is either 0 or 255, so
    /// the shape is painted without anti-aliasing.
    /// </summary>
    internal class SymbolContext
    {
        internal byte[] uriList;
        internal ToolbarList[] versionCount;
        internal CoverageMask parentUrl;
        internal bool parentWindow;

        private int row;
        private int spanCount;
        private int minX;
        private int lastX;

        internal SymbolContext()
        {
            uriList = new byte[0];
            versionCount = new ToolbarList[1];
        }

        /// <summary>
        /// Row of the spans.
        /// </summary>
        internal int BuildNetwork
        {
            get { return row; }
        }

        /// <summary>
        /// Number of spans.
        /// </summary>
        internal int SortQueue()
        {
            return spanCount;
        }

        /// <summary>
        /// Prepares the arrays for spans between minX and maxX.
        /// </summary>
        internal void Reset(int minX, int maxX)
        {
            int size = maxX - minX + 3;
            if (uriList.Length < size)
            {
                uriList = new byte[size];
            }
            if (versionCount.Length < size)
            {
                ToolbarList[] spans = new ToolbarList[size];
                System.Array.Copy(versionCount, spans, versionCount.Length);
                for (int i = versionCount.Length; i < size; i++)
                {
                    spans[i] = new ToolbarList();
                }
                versionCount = spans;
            }
            this.minX = minX;
            ResetSpans();
        }

        internal void ResetSpans()
        {
            spanCount = 0;
            lastX = int.MinValue;
        }

        internal void AddCell(int x, int cover)
        {
            AddSpan(x, 1, cover);
        }

        internal void AddSpan(int x, int length, int cover)
        {
            int offset = x - minX;
            for (int i = 0; i < length; i++)
            {
                uriList[offset + i] = (byte)cover;
            }
            if (spanCount > 0 && x == lastX + 1)
            {
                versionCount[spanCount].previousAddress += length;
            }
            else
            {
                spanCount++;
                ToolbarList span = versionCount[spanCount];
                span.address = x;
                span.previousAddress = length;
                span.outputMap = offset;
            }
            lastX = x + length - 1;
        }

        /// <summary>
        /// Ends the row: thresholds the coverage when there is no anti-aliasing and applies the
        /// soft mask.
        /// </summary>
        internal void Finalize(int y)
        {
            row = y;
            for (int i = 1; i <= spanCount; i++)
            {
                ToolbarList span = versionCount[i];
                if (parentWindow)
                {
                    for (int j = span.outputMap, end = span.outputMap + span.previousAddress; j < end; j++)
                    {
                        uriList[j] = (byte)(uriList[j] >= 128 ? 255 : 0);
                    }
                }
                if (parentUrl != null)
                {
                    parentUrl.Apply(y, span.address, uriList, span.outputMap, span.previousAddress);
                }
            }
        }
    }
}
