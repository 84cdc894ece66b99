/*
 * Paints into a flat gray/alpha surface that keeps two bytes per pixel, finding a pixel at ((y -
 * Bounds.Y1) * PixelWidth + (x - Bounds.X1)) * 2. Colors are reduced to gray, the integer average
 * of red, green and blue, paired with their alpha. SetColor prepares the packed pair that
 * PaintScanline blends, so it must come first. PaintColors converts packed colors through
 * pixelBuffer, and CopyRegion blends another two-byte surface through an optional gray mask, all
 * through the inherited Blender.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Contains methods for computation of pixels of the image which is build by drawing lines.
    /// </summary>
    internal class GrayAlphaPainter : ScanlinePainter
    {
        private int grayAlphaColor;
        private PdfByteRenderingSurface surface;
        private byte[] pixelBuffer;
        private const int BufferPixelCount = 16384;

        internal GrayAlphaPainter(PdfByteRenderingSurface targetSurface)
        {
            this.surface = targetSurface;
            // Scratch row for PaintColors: 8192 * 4 = 32768 bytes, room for 16384 grey/alpha
            // pairs.
            this.pixelBuffer = new byte[8192 * 4];
        }

        /// <summary>
        /// Also keeps the unchanged color in Color. The pair is packed with alpha in bits 8 to 15
        /// and gray in the low byte, so 0x80FFFFFF gives 0x80FF.
        /// </summary>
        internal override void SetColor(int color)
        {
            Color = color;
            byte alpha = (byte)((color >> 24) & 0xFF);
            byte red = (byte)((color >> 16) & 0xFF);
            byte green = (byte)((color >> 8) & 0XFF);
            byte blue = (byte)(color & 0xFF);
            byte gray = (byte)((red + green + blue) / 3);

            this.grayAlphaColor = alpha << 8 | gray;
        }

        internal override void PaintScanline(Scanline scanline)
        {
            int row = scanline.Row;
            // Spans are numbered from 1 to the count SpanCount returns. The offset is doubled
            // because every target pixel takes two bytes.
            for (int count = scanline.SpanCount(), i = 1; i <= count; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                // Example: with Bounds X1 = 0, Y1 = 10 and PixelWidth = 50, a span at x 4 on row
                // 12 starts at byte (2 * 50 + 4) * 2 = 208.
                this.Blender.BlendGrayAlpha(this.surface.Bitmap, ((row - this.surface.Bounds.Y1) * this.surface.PixelWidth + (span.X - this.surface.Bounds.X1)) * 2, span.Length, this.grayAlphaColor, scanline.Coverage, span.CoverageOffset);
            }
        }

        internal override void PaintColors(int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset)
        {
            for (int i = 0; i < count; i++)
            {
                byte alpha = (byte)((colors[colorOffset + i] >> 24) & 0xFF);
                byte red = (byte)((colors[colorOffset + i] >> 16) & 0xFF);
                byte green = (byte)((colors[colorOffset + i] >> 8) & 0xFF);
                byte blue = (byte)((colors[colorOffset + i]) & 0xFF);
                // Written gray then alpha for each pixel, starting at index 0. This is why the
                // blend reads pixelBuffer at offset 0 with the same two-byte step as the target.
                this.pixelBuffer[2 * i] = (byte)((red + green + blue) / 3);
                this.pixelBuffer[2 * i + 1] = alpha;
            }

            this.Blender.BlendGrayAlpha(this.surface.Bitmap, ((y - this.surface.Bounds.Y1) * this.surface.PixelWidth + (x - this.surface.Bounds.X1)) * 2, count, this.pixelBuffer, 0, coverage, coverageOffset);
        }

        internal override void CopyRegion(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface maskSurface, int maskX)
        {
            byte[] sourceBitmap = ((PdfByteRenderingSurface)source).Bitmap;
            int maskOffset = maskX;
            int maskStride = source.PixelWidth;
            byte[] mask;
            // Without a mask, an opaque row of 255 as wide as the source is built and the stride
            // is set to 0, so each copied row reuses it. With a mask, the row stride is the source
            // width, starting at maskX.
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
                mask = ((PdfGray8RenderingSurface)maskSurface).Bitmap;
            }

            for (int i = 0; i < height; ++i)
            {
                // Target rows and columns are relative to this surface's bounds, and source rows
                // and columns to the source bounds. Both sides use two bytes per pixel.
                this.Blender.BlendGrayAlpha(this.surface.Bitmap, ((i + destY - this.surface.Bounds.Y1) * this.surface.PixelWidth + (destX - this.surface.Bounds.X1)) * 2, width, sourceBitmap, ((i + sourceY - source.Bounds.Y1) * source.PixelWidth + (sourceX - source.Bounds.X1)) * 2, mask, i * maskStride + maskOffset);
            }
        }
    }
}
