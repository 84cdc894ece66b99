/*
 * Paints into a flat gray surface addressed at one byte per pixel. Every color is turned into a
 * gray/alpha pair whose gray is the integer average of red, green and blue. SetColor has to run
 * before PaintScanline because it prepares the packed pair that scanlines blend. PaintColors
 * converts packed colors into pixelBuffer first, and CopyRegion blends rows from another byte
 * surface through an optional gray mask, all through the inherited Blender.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    internal class Gray8Painter : ScanlinePainter
    {
        private int grayAlphaColor;
        private PdfByteRenderingSurface surface;
        private byte[] pixelBuffer;
        private const int BufferPixelCount = 16384;

        internal Gray8Painter(PdfByteRenderingSurface targetSurface)
        {
            this.surface = targetSurface;
            // Scratch row of 32768 bytes, enough for 16384 grey/alpha pairs built by PaintColors.
            this.pixelBuffer = new byte[8192 * 4];
        }

        /// <summary>
        /// Keeps the original color in Color and packs alpha into bits 8 to 15, above gray.
        /// Example: 0xFF306090 has red 48, green 96 and blue 144, so gray is 288 / 3 = 96 and the
        /// pair is 0xFF60.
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
            for (int count = scanline.SpanCount(), i = 1; i <= count; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                // The target offset is not doubled: here the destination is addressed one byte per
                // pixel, while GrayAlphaPainter uses two.
                this.Blender.BlendGray(this.surface.Bitmap, (row - this.surface.Bounds.Y1) * this.surface.PixelWidth + (span.X - this.surface.Bounds.X1), span.Length, this.grayAlphaColor, scanline.Coverage, span.CoverageOffset);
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
                this.pixelBuffer[2 * i] = (byte)((red + green + blue) / 3);  // Luminosity is average of RGB
                // Pairs are laid out gray then alpha, two bytes per pixel, so count has to stay
                // within BufferPixelCount.
                this.pixelBuffer[2 * i + 1] = alpha;
            }

            this.Blender.BlendGray(this.surface.Bitmap, (y - this.surface.Bounds.Y1) * this.surface.PixelWidth + (x - this.surface.Bounds.X1), count, this.pixelBuffer, 0, coverage, coverageOffset);
        }

        internal override void CopyRegion(PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface maskSurface, int maskX)
        {
            byte[] sourceBitmap = ((PdfByteRenderingSurface)source).Bitmap;
            int maskOffset = maskX;
            int maskStride = source.PixelWidth;
            byte[] mask;
            // Without a mask, an opaque row of 255 as wide as the source is built and the stride
            // is set to 0, so every row reads the same bytes. With a mask, rows are stepped by the
            // source width, starting at maskX.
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
                // The source start is taken at two bytes per pixel, relative to the source bounds.
                // The destination start is one byte per pixel, relative to this surface's bounds.
                this.Blender.BlendGray(this.surface.Bitmap, (i + destY - this.surface.Bounds.Y1) * this.surface.PixelWidth + (destX - this.surface.Bounds.X1), width, sourceBitmap, ((i + sourceY - source.Bounds.Y1) * source.PixelWidth + (sourceX - source.Bounds.X1)) * 2, mask, i * maskStride + maskOffset);
            }
        }
    }
}
