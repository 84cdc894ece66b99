using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Reads the rows of an RGBA strip surface of bytes, four bytes a pixel, as one stream.
    /// </summary>
    class RgbaByteStripSurfaceStream : RgbStripSurfaceStream
    {
        internal RgbaByteStripSurfaceStream(PdfStripRenderingSurface<byte> surface)
            : base(surface, 4)
        {
        }
    }
}
