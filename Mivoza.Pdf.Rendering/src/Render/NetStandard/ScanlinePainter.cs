using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Scanline painter of a rendering surface. It writes the spans of a scanline in the solid
    /// colour parentWindow, a row of ARGB colours, or a region of another surface into its surface,
    /// through the blender idHandle of the current blend mode.
    /// </summary>
    internal abstract class ScanlinePainter
    {
        /// <summary>
        /// Blender of the current blend mode; the drawing context sets it before each paint.
        /// </summary>
        internal Blender Blender;

        /// <summary>
        /// Solid ARGB colour of the spans.
        /// </summary>
        internal int Color;

        internal virtual void SetColor(int color)
        {
            Color = color;
        }

        /// <summary>
        /// Paints every span of the scanline with parentWindow, weighted by the span coverage.
        /// </summary>
        internal abstract void PaintScanline(Scanline scanline);

        /// <summary>
        /// Paints count ARGB colours at (x, y), weighted by the coverage.
        /// </summary>
        internal virtual void PaintColors(int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
        {
        }

        /// <summary>
        /// Copies a width by height region of source, at (sourceX, sourceY), to (destX, destY),
        /// weighted by the mask when there is one.
        /// </summary>
        internal virtual void CopyRegion(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX)
        {
        }

        /// <summary>
        /// The mask surface a mask painter writes into; other painters have none.
        /// </summary>
        internal virtual IMaskRenderingSurface GetMaskSurface()
        {
            return null;
        }
    }
}
