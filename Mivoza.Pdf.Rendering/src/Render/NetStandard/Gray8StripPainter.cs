/*
 * Paints into a gray strip surface that keeps one byte array per row, finding a row as Bitmap[y -
 * Bounds.Y1] and a column as x - Bounds.X1. Colors become gray/alpha pairs, with gray the integer
 * average of red, green and blue. SetColor prepares the pair that PaintScanline blends.
 * PaintColors converts packed colors through pixelBuffer, and CopyRegion blends rows of a
 * gray/alpha strip source through an optional gray strip mask.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class Gray8StripPainter : ScanlinePainter
    {
        int grayAlphaColor;
        PdfGray8StripRenderingSurface surface;
        byte[] pixelBuffer;
        /// <summary>
        /// pixelBuffer holds 131072 bytes at two per pixel, so PaintColors can take at most this
        /// many colors in one call.
        /// </summary>
        const int BufferPixelCount = 256 * 256;
        internal Gray8StripPainter( PdfGray8StripRenderingSurface surface )
        {
            this.surface = surface;
            pixelBuffer = new byte[256 * 256 * 2];
        }
        internal override void SetColor( int color )
        {
            Color = color;
            byte alpha = (byte)((color >> 24) & 0xff);
            byte red = (byte)((color >> 16) & 0xff);
            byte green = (byte)((color >> 8) & 0xff);
            byte blue = (byte)(color & 0xff);
            byte gray = (byte)((red + green + blue) / 3);
            // Alpha goes in bits 8 to 15 and gray in the low byte. For example, opaque white gives
            // gray 765 / 3 = 255 and the pair 0xFFFF.
            grayAlphaColor = alpha << 8 | gray;
        }

        internal override void PaintScanline( Scanline scanline )
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            int i = 1;
            CoverageSpan span;
            byte[][] rows = surface.Bitmap;
            for (; i <= spanCount; i++)
            {
                span = scanline.Spans[i];
                Blender.BlendGray( rows[y - surface.Bounds.Y1], span.X - surface.Bounds.X1, span.Length, grayAlphaColor, scanline.Coverage, span.CoverageOffset );
            }
        }

        internal override void PaintColors( int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset )
        {
            byte red, green, blue, alpha;
            byte[][] rows;
            for (int i = 0; i < count; i++)
            {
                alpha = (byte)((colors[colorOffset + i] >> 24) & 0xff);
                red = (byte)((colors[colorOffset + i] >> 16) & 0xff);
                green = (byte)((colors[colorOffset + i] >> 8) & 0xff);
                blue = (byte)(colors[colorOffset + i] & 0xff);
                // Written gray then alpha for each pixel, starting at index 0, so the blend reads
                // pixelBuffer from its start.
                pixelBuffer[2 * i + 0] = (byte)((red + green + blue) / 3);
                pixelBuffer[2 * i + 1] = alpha;
            }
            rows = surface.Bitmap;
            Blender.BlendGray( rows[y - surface.Bounds.Y1], x - surface.Bounds.X1, count, pixelBuffer, 0, coverage, coverageOffset );
        }

        internal override void CopyRegion( PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX )
        {
            // The source must be a PdfGrayAlphaStripRenderingSurface or the cast throws.
            byte[][] sourceRows = ((PdfGrayAlphaStripRenderingSurface)source).Bitmap;
            int maskOffset = maskX;
            int maskRowStep = 0;
            byte[][] maskRows;
            // Without a mask, one opaque row of 255 is built and maskRowStep stays 0, so every
            // copied row reads maskRows[0]. With a mask the step is 1, and row r reads mask row r
            // from maskX.
            if (mask == null)
            {
                maskOffset = 0;
                maskRows = new byte[1][];
                maskRows[0] = new byte[source.PixelWidth];
                for (int i = 0; i < source.PixelWidth; i++)
                {
                    maskRows[0][i] = 255;
                }
            }
            else
            {
                maskRowStep = 1;
                maskRows = ((PdfGray8StripRenderingSurface)mask).Bitmap;
            }
            byte[][] destRows = surface.Bitmap;
            for (int row = 0; row < height; row++)
            {
                // The destination column is in pixels, but the source start is in bytes at
                // (sourceX - X1) * 2. For example, sourceX - X1 = 5 reads from byte 10.
                Blender.BlendGray( destRows[row + destY - surface.Bounds.Y1], destX - surface.Bounds.X1, width, sourceRows[row + sourceY - source.Bounds.Y1], (sourceX - source.Bounds.X1) * 2, maskRows[row * maskRowStep], maskOffset );
            }
        }
    }
}
