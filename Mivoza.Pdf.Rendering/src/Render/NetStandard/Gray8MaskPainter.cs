/*
 * Writes scanline coverage straight into an 8-bit mask surface, one byte per pixel, so the mask
 * ends up holding the shape's anti-aliased coverage.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	using System;
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    internal class Gray8MaskPainter : ScanlinePainter
    {
        private PdfGray8RenderingSurface maskSurface;

        internal Gray8MaskPainter(PdfGray8RenderingSurface surface)
        {
            this.maskSurface = surface;
        }

        internal override IMaskRenderingSurface GetMaskSurface()
        {
            return this.maskSurface;
        }

        internal override void PaintScanline(Scanline scanline)
        {
            int row = scanline.Row;

            int count = scanline.SpanCount();
            for (int i = 1; i <= count; i++)
            {
                // Bytes replace the mask contents instead of blending; with bounds X1 10, Y1 5 and
                // PixelWidth 100, row 12 and X 40 land at 7 * 100 + 30 = 730.
                CoverageSpan span = scanline.Spans[i];
                // Coverage bytes are copied one per pixel from uriList, starting at
                // span.outputMap, span.previousAddress bytes long. Spans are numbered from 1.
                System.Buffer.BlockCopy(scanline.Coverage, span.CoverageOffset, this.maskSurface.Bitmap, (row - this.maskSurface.Bounds.Y1) * this.maskSurface.PixelWidth + span.X - this.maskSurface.Bounds.X1, span.Length);
            }
        }
    }
}
