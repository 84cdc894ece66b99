/*
 * Paints scanline spans, rows of packed ARGB colours and regions of byte surfaces into a surface
 * of three bytes a pixel by handing each row to the blender. Coordinates are absolute, so every
 * destination offset subtracts the surface bounds' X1 and Y1 before applying the row width.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Contains methods for computation of pixels of the image which is build by drawing lines.
    /// </summary>
    internal class RgbBytePainter : ScanlinePainter
    {
        private PdfByteRenderingSurface surface;
        /// <summary>
        /// Scratch row of 65536 bytes at four bytes a pixel, so PaintColors takes at most 16384
        /// colours a call.
        /// </summary>
        private byte[] pixelBuffer;
        private const int BufferPixelCount = 16384;

        internal RgbBytePainter(PdfByteRenderingSurface targetSurface)
        {
            this.surface = targetSurface;
            this.pixelBuffer = new byte[8192 * 8];
        }

        internal override void PaintScanline(Scanline scanline)
        {
            int row = scanline.Row;
            for (int count = scanline.SpanCount(), i = 1; i <= count; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                // Spans start at index 1. With X1 = 10, Y1 = 20, PixelWidth 100, row 22 and span X
                // 15, the offset is (2 * 100 + 5) * 3 = 615.
                this.Blender.BlendThreeChannel(this.surface.Bitmap, ((row - this.surface.Bounds.Y1) * this.surface.PixelWidth + (span.X - this.surface.Bounds.X1)) * 3, span.Length, this.Color, scanline.Coverage, span.CoverageOffset);
            }
        }

        internal override void PaintColors(int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
        {
            for (int i = 0; i < count; i++)
            {
                // Reorders each ARGB int into the R, G, B, A bytes the blender reads as its
                // source, so 0x80FF0000 becomes FF, 00, 00, 80.
                this.pixelBuffer[4 * i + 3] = (byte)((colors[colorOffset + i] >> 24) & 0xFF);
                this.pixelBuffer[4 * i] = (byte)((colors[colorOffset + i] >> 16) & 0xFF);
                this.pixelBuffer[4 * i + 1] = (byte)((colors[colorOffset + i] >> 8) & 0xFF);
                this.pixelBuffer[4 * i + 2] = (byte)((colors[colorOffset + i]) & 0xFF);
            }

            this.Blender.BlendThreeChannel(this.surface.Bitmap, ((y - this.surface.Bounds.Y1) * this.surface.PixelWidth + (x - this.surface.Bounds.X1)) * 3, count, this.pixelBuffer, 0, coverage, coverageOffset);
        }

        internal override void CopyRegion(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface maskSurface, int maskX)
        {
            // The source is read at four bytes a pixel, hence the factor 4 in its offset, and must
            // be a byte surface.
            byte[] sourceBitmap = ((PdfByteRenderingSurface)source).Bitmap;
            int maskOffset = maskX;
            int maskStride = source.PixelWidth;
            byte[] mask;
            // Without a mask, one opaque row of source width is built and stride 0 reuses it for
            // every row, so width must fit within source.PixelWidth.
            if (maskSurface == null)
            {
                maskX = 0;
                maskOffset = 0;
                maskStride = 0;
                mask = new byte[source.PixelWidth];
                for (int i = 0; i < source.PixelWidth; ++i)
                {
                    mask[i] = 0xFF;
                }
            }
            else
            {
                // A gray mask has one byte a pixel and is stepped by the source width per row,
                // starting at maskX.
                mask = ((PdfGray8RenderingSurface)maskSurface).Bitmap;
            }

            for (int i = 0; i < height; ++i)
            {
                this.Blender.BlendThreeChannel(this.surface.Bitmap, ((i + destY - this.surface.Bounds.Y1) * this.surface.PixelWidth + (destX - this.surface.Bounds.X1)) * 3, width, sourceBitmap, ((i + sourceY - source.Bounds.Y1) * source.PixelWidth + sourceX - source.Bounds.X1) * 4, mask, i * maskStride + maskOffset);
            }
        }
    }
}
