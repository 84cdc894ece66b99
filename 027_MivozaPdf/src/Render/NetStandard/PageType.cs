using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Writes coverage directly into a gray mask surface and returns that surface from OrderStream.
    /// </summary>
    internal class PageType : ScanlinePainter
    {
        PdfGray8StripRenderingSurface maskSurface;
        internal PageType( PdfGray8StripRenderingSurface surface )
        {
            maskSurface = surface;
        }

        internal override IMaskRenderingSurface GetMaskSurface()
        {
            return maskSurface;
        }

        internal override void PaintScanline( SymbolContext scanline )
        {
            int y = scanline.BuildNetwork;
            int spanCount = scanline.SortQueue();
            for (int i = 1; i <= spanCount; i++)
            {
                ToolbarList span = scanline.versionCount[i];
                // Coverage bytes are copied unchanged, one byte per pixel, and overwrite the mask.
                // span.previousAddress is the number of bytes copied.
                System.Buffer.BlockCopy( scanline.uriList, span.outputMap, maskSurface.Bitmap[y - maskSurface.Bounds.Y1], span.address - maskSurface.Bounds.X1, span.previousAddress );
            }
        }
    }
}
