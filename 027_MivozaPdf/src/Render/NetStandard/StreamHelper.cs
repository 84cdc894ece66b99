namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Sweeps a rasterizer row by row and hands each scanline to a painter: in a solid colour, or
    /// in the colours an image sampler gives for the span.
    /// </summary>
    internal class StreamHelper
    {
        private int[] colors = new int[0];

        /// <summary>
        /// Paints the rasterized shape in the painter's colour.
        /// </summary>
        internal void JoinResource(PartitionTree rasterizer, SymbolContext scanline, ScanlinePainter painter, bool keepCells)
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
        internal void ListMemory(PartitionTree rasterizer, SymbolContext scanline, ScanlinePainter painter, MenuTable sampler)
        {
            if (!rasterizer.RewindScanlines())
            {
                return;
            }
            sampler.ReduceForm();
            scanline.Reset(rasterizer.MinX, rasterizer.MaxX);
            for (int y = rasterizer.MinY; y <= rasterizer.MaxY; y++)
            {
                if (!rasterizer.SweepScanline(scanline, y))
                {
                    continue;
                }
                for (int i = 1; i <= scanline.SortQueue(); i++)
                {
                    ToolbarList span = scanline.versionCount[i];
                    if (colors.Length < span.previousAddress)
                    {
                        colors = new int[span.previousAddress];
                    }
                    sampler.QuoteReference(colors, 0, span.address, y, span.previousAddress);
                    painter.PaintColors(span.address, y, span.previousAddress, colors, 0, scanline.uriList, span.outputMap);
                }
            }
        }
    }
}
