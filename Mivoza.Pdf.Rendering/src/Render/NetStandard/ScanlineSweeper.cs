namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Sweeps a rasterizer row by row and hands each scanline to a painter: in a solid colour, or
    /// in the colours an image sampler gives for the span.
    /// </summary>
    internal class ScanlineSweeper
    {
        private int[] colors = new int[0];

        /// <summary>
        /// Paints the rasterized shape in the painter's colour.
        /// </summary>
        internal void PaintSolid(ScanlineRasterizer rasterizer, Scanline scanline, ScanlinePainter painter, bool keepCells)
        {
            if (!rasterizer.RewindScanlines())
            {
                return;
            }
            scanline.Reset(rasterizer.MinX, rasterizer.MaxX);
            for (int y = rasterizer.MinY; y <= rasterizer.MaxY; y++)
            {
                if (rasterizer.SweepScanline(scanline, y))
                {
                    painter.PaintScanline(scanline);
                }
            }
        }

        /// <summary>
        /// Paints the rasterized shape with the pixels of an image sampler.
        /// </summary>
        internal void PaintImage(ScanlineRasterizer rasterizer, Scanline scanline, ScanlinePainter painter, ImageSampler sampler)
        {
            if (!rasterizer.RewindScanlines())
            {
                return;
            }
            sampler.PrepareSampling();
            scanline.Reset(rasterizer.MinX, rasterizer.MaxX);
            for (int y = rasterizer.MinY; y <= rasterizer.MaxY; y++)
            {
                if (!rasterizer.SweepScanline(scanline, y))
                {
                    continue;
                }
                for (int i = 1; i <= scanline.SpanCount(); i++)
                {
                    CoverageSpan span = scanline.Spans[i];
                    if (colors.Length < span.Length)
                    {
                        colors = new int[span.Length];
                    }
                    sampler.SampleSpan(colors, 0, span.X, y, span.Length);
                    painter.PaintColors(span.X, y, span.Length, colors, 0, scanline.Coverage, span.CoverageOffset);
                }
            }
        }
    }
}
