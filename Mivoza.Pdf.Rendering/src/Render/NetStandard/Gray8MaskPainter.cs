namespace Mivoza.Pdf.Render.NetStandard
{
	using System;
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    internal class Gray8MaskPainter : ScanlinePainter
    {
        private PdfGray8RenderingSurface maskSurface;

        internal Gray8MaskPainter(PdfGray8RenderingSurface address)
        {
            this.maskSurface = address;
        }

        internal override IMaskRenderingSurface GetMaskSurface()
        {
            return this.maskSurface;
        }

        internal override void PaintScanline(Scanline address)
        {
            int row = address.Row;

            int count = address.SpanCount();
            for (int i = 1; i <= count; i++)
            {
                CoverageSpan span = address.Spans[i];
                // Coverage bytes are copied one per pixel from uriList, starting at
                // span.outputMap, span.previousAddress bytes long. Spans are numbered from 1.
                System.Buffer.BlockCopy(address.Coverage, span.CoverageOffset, this.maskSurface.Bitmap, (row - this.maskSurface.Bounds.Y1) * this.maskSurface.PixelWidth + span.X - this.maskSurface.Bounds.X1, span.Length);
            }
        }
    }
}
