namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One row of coverage built by the rasterizer: the spans (versionCount, numbered from 1 to
    /// SpanCount()) and their coverage bytes (uriList) on row Row. A soft mask
    /// (parentUrl) scales the coverage; with parentWindow set the coverage is either 0 or 255, so
    /// the shape is painted without anti-aliasing.
    /// </summary>
    internal class Scanline
    {
        internal byte[] Coverage;
        internal CoverageSpan[] Spans;
        internal CoverageMask SoftMask;
        internal bool NoAntialiasing;

        private int row;
        private int spanCount;
        private int minX;
        private int lastX;

        internal Scanline()
        {
            Coverage = new byte[0];
            Spans = new CoverageSpan[1];
        }

        /// <summary>
        /// Row of the spans.
        /// </summary>
        internal int Row
        {
            get { return row; }
        }

        /// <summary>
        /// Number of spans.
        /// </summary>
        internal int SpanCount()
        {
            return spanCount;
        }

        /// <summary>
        /// Prepares the arrays for spans between minX and maxX.
        /// </summary>
        internal void Reset(int minX, int maxX)
        {
            int size = maxX - minX + 3;
            if (Coverage.Length < size)
            {
                Coverage = new byte[size];
            }
            if (Spans.Length < size)
            {
                CoverageSpan[] spans = new CoverageSpan[size];
                System.Array.Copy(Spans, spans, Spans.Length);
                for (int i = Spans.Length; i < size; i++)
                {
                    spans[i] = new CoverageSpan();
                }
                Spans = spans;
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
                Coverage[offset + i] = (byte)cover;
            }
            if (spanCount > 0 && x == lastX + 1)
            {
                Spans[spanCount].Length += length;
            }
            else
            {
                spanCount++;
                CoverageSpan span = Spans[spanCount];
                span.X = x;
                span.Length = length;
                span.CoverageOffset = offset;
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
                CoverageSpan span = Spans[i];
                if (NoAntialiasing)
                {
                    for (int j = span.CoverageOffset, end = span.CoverageOffset + span.Length; j < end; j++)
                    {
                        Coverage[j] = (byte)(Coverage[j] >= 128 ? 255 : 0);
                    }
                }
                if (SoftMask != null)
                {
                    SoftMask.Apply(y, span.X, Coverage, span.CoverageOffset, span.Length);
                }
            }
        }
    }
}
