/*
 * Renders shapes into a gray strip mask. Each span's coverage bytes are copied unchanged into the
 * mask row, with no color and no blending, and GetMaskSurface hands the filled surface back.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Writes coverage directly into a gray mask surface and returns that surface from GetMaskSurface.
    /// </summary>
    internal class Gray8StripMaskPainter : ScanlinePainter
    {
        PdfGray8StripRenderingSurface maskSurface;
        internal Gray8StripMaskPainter( PdfGray8StripRenderingSurface surface )
        {
            maskSurface = surface;
        }

        internal override IMaskRenderingSurface GetMaskSurface()
        {
            return maskSurface;
        }

        internal override void PaintScanline( Scanline scanline )
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            for (int i = 1; i <= spanCount; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                // The copy overwrites whatever the row held. It starts at column span.X -
                // Bounds.X1 of row y - Bounds.Y1, at one byte per pixel.
                System.Buffer.BlockCopy( scanline.Coverage, span.CoverageOffset, maskSurface.Bitmap[y - maskSurface.Bounds.Y1], span.X - maskSurface.Bounds.X1, span.Length );
            }
        }
    }
}
