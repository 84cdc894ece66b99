/*
 * Paints the same way as the flat four-byte painter, but the surface keeps one byte array per row.
 * A row is picked as Bitmap[y - Bounds.Y1], and only the column (x - Bounds.X1) * 4 is an offset.
 * Spans are blended with the current Color, packed colors go through pixelBuffer first, and
 * CopyRegion blends row by row from another strip surface through an optional gray strip mask.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class FourByteStripPainter : ScanlinePainter
    {
        PdfStripRenderingSurface<byte> surface;
        byte[] pixelBuffer;
        /// <summary>
        /// pixelBuffer holds 256*256 pixels. PaintColors fills it from index 0, so count must stay
        /// at or below 65536.
        /// </summary>
        const int BufferPixelCount = 256 * 256;
        internal FourByteStripPainter( PdfStripRenderingSurface<byte> surface )
        {
            this.surface = surface;
            pixelBuffer = new byte[256 * 256 * 4];
        }

        internal override void PaintScanline( Scanline scanline )
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            // Spans are numbered 1 to the count returned by SpanCount.
            for (int i = 1; i <= spanCount; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                // Example: with Bounds X1 = 10 and Y1 = 20, a span at x 13 on row 25 blends into
                // row array 5, starting at byte 12.
                Blender.BlendFourChannel( surface.Bitmap[y - surface.Bounds.Y1], (span.X - surface.Bounds.X1) * 4, span.Length, Color, scanline.Coverage, span.CoverageOffset );
            }
        }

        internal override void PaintColors( int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset )
        {
            for (int i = 0; i < count; i++)
            {
                // Stored per pixel as red, green, blue, alpha: alpha comes from the top byte, and
                // red, green and blue from the next three bytes.
                pixelBuffer[4 * i + 3] = (byte)((colors[colorOffset + i] >> 24) & 0xff);
                pixelBuffer[4 * i + 0] = (byte)((colors[colorOffset + i] >> 16) & 0xff);
                pixelBuffer[4 * i + 1] = (byte)((colors[colorOffset + i] >> 8) & 0xff);
                pixelBuffer[4 * i + 2] = (byte)(colors[colorOffset + i] & 0xff);
            }
            Blender.BlendFourChannel( surface.Bitmap[y - surface.Bounds.Y1], (x - surface.Bounds.X1) * 4, count, pixelBuffer, 0, coverage, coverageOffset );
        }

        internal override void CopyRegion( PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX )
        {
            // The source must be a byte strip surface or the cast throws. Its rows and columns are
            // taken relative to its own Bounds, not this surface's.
            byte[][] sourceRows = ((PdfStripRenderingSurface<byte>)source).Bitmap;
            int maskOffset = maskX;
            int maskRowStep = 0;
            byte[][] maskRows;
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
                // The mask must be a PdfGray8StripRenderingSurface or the cast throws. Its rows
                // are read from index 0 upward, starting at column maskX.
                maskRows = ((PdfGray8StripRenderingSurface)mask).Bitmap;
            }
            for (int row = 0; row < height; row++)
            {
                Blender.BlendFourChannel( surface.Bitmap[row + destY - surface.Bounds.Y1], (destX - surface.Bounds.X1) * 4, width, sourceRows[row + sourceY - source.Bounds.Y1], (sourceX - source.Bounds.X1) * 4, maskRows[row * maskRowStep], maskOffset );
            }
        }
    }
}
