/*
 * Paints into a strip surface whose rows hold two bytes per pixel, gray then alpha. It converts
 * ARGB colors to gray-alpha and hands each run to the Blender. SetColor must run before
 * PaintScanline, because spans are filled with the packed value it stores. PaintColors converts
 * pixel by pixel into a reusable buffer, and CopyRegion blends rows of another gray-alpha surface
 * through an optional 8-bit mask. Surface rows are indexed by y minus Bounds.Y1, and byte offsets
 * are twice x minus Bounds.X1.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class GrayAlphaStripPainter : ScanlinePainter
    {
        int grayAlphaColor;
        PdfGrayAlphaStripRenderingSurface surface;
        byte[] pixelBuffer;
        const int BufferPixelCount = 256 * 256;
        internal GrayAlphaStripPainter( PdfGrayAlphaStripRenderingSurface surface )
        {
            this.surface = surface;
            // The buffer holds two bytes per pixel, so one PaintColors call can convert at most
            // 65536 pixels.
            pixelBuffer = new byte[256 * 256 * 2];
        }

        internal override void SetColor( int color )
        {
            // parentWindow keeps the original ARGB value. Span fills in PaintScanline use
            // grayAlphaColor instead.
            Color = color;
            byte alpha = (byte)((color >> 24) & 0xff);
            byte red = (byte)((color >> 16) & 0xff);
            byte green = (byte)((color >> 8) & 0xff);
            byte blue = (byte)(color & 0xff);
            // Gray is the plain average of the three channels; for example, 255, 0, 0 gives 85.
            // The packed value keeps alpha in bits 8-15 and gray in bits 0-7, the layout the
            // Blender's int gray overloads read.
            byte gray = (byte)((red + green + blue) / 3);
            grayAlphaColor = alpha << 8 | gray;
        }

        internal override void PaintScanline( Scanline scanline )
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            int i = 1;
            CoverageSpan span;
            byte[][] rows = surface.Bitmap;
            // Spans are read from index 1 through SpanCount inclusive.
            for (; i <= spanCount; i++)
            {
                span = scanline.Spans[i];
                Blender.BlendGrayAlpha( rows[y - surface.Bounds.Y1], (span.X - surface.Bounds.X1) * 2, span.Length, grayAlphaColor, scanline.Coverage, span.CoverageOffset );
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
                // Gray goes to the even byte and alpha to the odd byte, matching the surface's row
                // layout.
                pixelBuffer[2 * i + 0] = (byte)((red + green + blue) / 3);
                pixelBuffer[2 * i + 1] = alpha;
            }
            rows = surface.Bitmap;
            Blender.BlendGrayAlpha( rows[y - surface.Bounds.Y1], (x - surface.Bounds.X1) * 2, count, pixelBuffer, 0, coverage, coverageOffset );
        }

        internal override void CopyRegion( PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX )
        {
            byte[][] sourceRows = ((PdfGrayAlphaStripRenderingSurface)source).Bitmap;
            int maskOffset = maskX;
            int maskRowStep = 0;
            byte[][] maskRows;
            // Without a mask, a single fully opaque row is built and maskRowStep stays 0, so every
            // copied row reads that row from offset 0. This means width must not exceed the source
            // PixelWidth.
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
                // With a mask, the mask row index is the loop counter itself and columns start at
                // maskX.
                maskRowStep = 1;
                maskRows = ((PdfGray8StripRenderingSurface)mask).Bitmap;
            }
            byte[][] destRows = surface.Bitmap;
            for (int row = 0; row < height; row++)
            {
                // The source is also gray-alpha, so its start is (sourceX - X1) * 2 bytes. For
                // example, sourceX - X1 = 7 starts at byte 14.
                Blender.BlendGrayAlpha( destRows[row + destY - surface.Bounds.Y1], (destX - surface.Bounds.X1) * 2, width, sourceRows[row + sourceY - source.Bounds.Y1], (sourceX - source.Bounds.X1) * 2, maskRows[row * maskRowStep], maskOffset );
            }
        }
    }
}
