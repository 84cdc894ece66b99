/*
 * Composites scanline coverage, colour runs and whole regions into a packed-int surface by handing
 * each run to the shared Blender with a flat array offset. Offsets are relative to the surface
 * bounds, (y - Bounds.Y1) * PixelWidth + x - Bounds.X1, so callers pass device coordinates and the
 * surface may start anywhere.
 */
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Paints into a surface of one packed ARGB int per pixel, stored as one flat array, so every
    /// offset is row * idHandle + column.
    /// </summary>
    internal class IntPainter : ScanlinePainter
    {
        private PdfIntRenderingSurface surface;

        internal IntPainter(PdfIntRenderingSurface surface)
        {
            this.surface = surface;
        }

        internal override void PaintScanline(Scanline scanline)
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            for (int i = 1; i <= spanCount; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                // Each span blends the painter's single Color under that span's own coverage
                // bytes.
                Blender.BlendFourChannel(surface.Bitmap, (y - surface.Bounds.Y1) * surface.PixelWidth + span.X - surface.Bounds.X1, span.Length, Color, scanline.Coverage, span.CoverageOffset);
            }
        }

        internal override void PaintColors(int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
        {
            Blender.BlendFourChannel(surface.Bitmap, (y - surface.Bounds.Y1) * surface.PixelWidth + x - surface.Bounds.X1, count, colors, colorOffset, coverage, coverageOffset);
        }

        /// <summary>
        /// Blends a width by height block from another int surface row by row; the source must be a
        /// PdfIntRenderingSurface and any mask a PdfGray8RenderingSurface, since both are cast.
        /// </summary>
        internal override void CopyRegion(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX)
        {
            int[] sourcePixels = ((PdfIntRenderingSurface)source).Bitmap;
            int maskOffset = maskX;
            // The mask is indexed with the source's PixelWidth as its row stride, starting at
            // maskX in the first row.
            int maskRowStride = source.PixelWidth;
            byte[] maskPixels;
            if (mask == null)
            {
                // Without a mask one 255-filled row, read with stride 0, is full coverage.
                maskOffset = 0;
                maskRowStride = 0;
                maskPixels = new byte[source.PixelWidth];
                for (int i = 0; i < source.PixelWidth; i++)
                {
                    maskPixels[i] = 255;
                }
            }
            else
            {
                maskPixels = ((PdfGray8RenderingSurface)mask).Bitmap;
            }
            for (int row = 0; row < height; row++)
            {
                Blender.BlendFourChannel(surface.Bitmap, (row + destY - surface.Bounds.Y1) * surface.PixelWidth + destX - surface.Bounds.X1, width, sourcePixels, (row + sourceY - source.Bounds.Y1) * source.PixelWidth + sourceX - source.Bounds.X1, maskPixels, row * maskRowStride + maskOffset);
            }
        }
    }
}
