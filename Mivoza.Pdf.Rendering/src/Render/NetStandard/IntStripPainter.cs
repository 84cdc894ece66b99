/*
 * Paints into a strip surface of packed ARGB ints, one int per pixel, by passing each run directly
 * to the Blender's four-channel overloads with no conversion. Solid spans use the inherited Color,
 * and color runs are blended as given. CopyRegion blends rows of another int strip surface through
 * an optional 8-bit mask. Surface rows are indexed by y minus Bounds.Y1.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class IntStripPainter : ScanlinePainter
    {
        PdfStripRenderingSurface<int> surface;
        internal IntStripPainter( PdfStripRenderingSurface<int> surface )
        {
            this.surface = surface;
        }

        internal override void PaintScanline( Scanline scanline )
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            // Spans are read from index 1 through SpanCount inclusive, and offsets are X -
            // Bounds.X1 with no multiplier, since each pixel is one int.
            for (int i = 1; i <= spanCount; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                Blender.BlendFourChannel( surface.Bitmap[y - surface.Bounds.Y1], span.X - surface.Bounds.X1, span.Length, Color, scanline.Coverage, span.CoverageOffset );
            }
        }

        internal override void PaintColors( int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset )
        {
            // The colors are already packed ARGB, so they are blended in place without an
            // intermediate buffer.
            Blender.BlendFourChannel( surface.Bitmap[y - surface.Bounds.Y1], x - surface.Bounds.X1, count, colors, colorOffset, coverage, coverageOffset );
        }

        internal override void CopyRegion( PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX )
        {
            int[][] sourceRows = ((PdfStripRenderingSurface<int>)source).Bitmap;
            int maskOffset = maskX;
            int maskRowStep = 0;
            byte[][] maskRows;
            // Without a mask, one row of 255s as wide as the source is built and reused for every
            // row from offset 0, so width must stay within source.PixelWidth. With a mask, row n
            // of the copy reads mask row n starting at maskX.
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
            for (int row = 0; row < height; row++)
            {
                Blender.BlendFourChannel( surface.Bitmap[row + destY - surface.Bounds.Y1], destX - surface.Bounds.X1, width, sourceRows[row + sourceY - source.Bounds.Y1], sourceX - source.Bounds.X1, maskRows[row * maskRowStep], maskOffset );
            }
        }
    }
}
