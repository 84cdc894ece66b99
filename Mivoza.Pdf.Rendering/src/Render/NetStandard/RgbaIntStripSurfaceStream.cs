using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Reads the rows of an RGBA strip surface of packed ints as one stream of R, G, B, A bytes.
    /// </summary>
    class RgbaIntStripSurfaceStream : RgbStripSurfaceStream
    {
        internal RgbaIntStripSurfaceStream(PdfStripRenderingSurface<int> surface)
            : base(surface, 4)
        {
        }
    }
}
