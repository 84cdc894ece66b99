/*
 * Paints into a surface that keeps four bytes per pixel in one flat byte array, finding every
 * pixel at ((y - Bounds.Y1) * PixelWidth + (x - Bounds.X1)) * 4 and leaving the mixing itself to
 * the inherited Blender. PaintScanline blends the single current Color through each span's
 * coverage. PaintColors first unpacks packed colors into the scratch pixelBuffer. CopyRegion
 * blends a rectangle of another byte surface row by row through an optional gray mask.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class FourBytePainter : ScanlinePainter
    {
        /// <summary>
        /// The target surface. Its Bitmap, Bounds and PixelWidth fix every offset below, so the x
        /// and y passed in are absolute coordinates inside Bounds.
        /// </summary>
        PdfByteRenderingSurface surface;
        byte[] pixelBuffer;
        /// <summary>
        /// pixelBuffer is 131072 bytes, which at four bytes per pixel is 32768 pixels, matching
        /// this constant. PaintColors's count must stay within it.
        /// </summary>
        const int BufferPixelCount = 256 * 256 / 2;
        internal FourBytePainter( PdfByteRenderingSurface surface )
        {
            this.surface = surface;
            pixelBuffer = new byte[256 * 256 * 2];
        }

        internal override void PaintScanline( Scanline scanline )
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            for (int i = 1; i <= spanCount; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                // Example: with Bounds X1 = 10, Y1 = 20 and PixelWidth = 100, a span at x 15 on
                // row 22 starts at byte (2 * 100 + 5) * 4 = 820.
                Blender.BlendFourChannel( surface.Bitmap, ((y - surface.Bounds.Y1) * surface.PixelWidth + (span.X - surface.Bounds.X1)) * 4, span.Length, Color, scanline.Coverage, span.CoverageOffset );
            }
        }

        internal override void PaintColors( int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset )
        {
            for (int i = 0; i < count; i++)
            {
                // Each packed color has alpha in its top byte, then red, green and blue. They are
                // stored per pixel as red, green, blue, alpha, so 0x80FF0000 becomes 255, 0, 0,
                // 128.
                pixelBuffer[4 * i + 3] = (byte)((colors[colorOffset + i] >> 24) & 0xff);
                pixelBuffer[4 * i + 0] = (byte)((colors[colorOffset + i] >> 16) & 0xff);
                pixelBuffer[4 * i + 1] = (byte)((colors[colorOffset + i] >> 8) & 0xff);
                pixelBuffer[4 * i + 2] = (byte)(colors[colorOffset + i] & 0xff);
            }
            Blender.BlendFourChannel( surface.Bitmap, ((y - surface.Bounds.Y1) * surface.PixelWidth + (x - surface.Bounds.X1)) * 4, count, pixelBuffer, 0, coverage, coverageOffset );
        }

        internal override void CopyRegion( PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX )
        {
            byte[] sourcePixels = ((PdfByteRenderingSurface)source).Bitmap;
            int maskOffset = maskX;
            int maskRowStride = source.PixelWidth;
            byte[] maskPixels;
            // Without a mask, one row of 255 is built and the row stride is set to zero, so every
            // copied row reads the same fully opaque row.
            if (mask == null)
            {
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
                // The mask must be a PdfGray8RenderingSurface or the cast throws. It is stepped by
                // source.idHandle per row and starts at maskX, without subtracting bounds.
                maskPixels = ((PdfGray8RenderingSurface)mask).Bitmap;
            }
            for (int row = 0; row < height; row++)
            {
                Blender.BlendFourChannel( surface.Bitmap, ((row + destY - surface.Bounds.Y1) * surface.PixelWidth + (destX - surface.Bounds.X1)) * 4, width, sourcePixels, ((row + sourceY - source.Bounds.Y1) * source.PixelWidth + (sourceX - source.Bounds.X1)) * 4, maskPixels, row * maskRowStride + maskOffset );
            }
        }
    }
}
