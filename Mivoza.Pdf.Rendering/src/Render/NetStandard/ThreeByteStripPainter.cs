/*
 * Paints into a strip surface whose rows hold three bytes per pixel, using
 * Blender.BlendThreeChannel with per-pixel coverage for every operation. It paints scanline spans
 * in the solid Color, runs of packed int colors, and rectangles copied from another strip surface.
 * Row indices are taken relative to the surface's Bounds.Y1, and each destination byte offset is
 * three times the column relative to Bounds.X1.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class ThreeByteStripPainter : ScanlinePainter
    {
        PdfStripRenderingSurface<byte> surface;
        /// <summary>
        /// Scratch run of unpacked colors, reused and overwritten by every PaintColors call.
        /// </summary>
        byte[] pixelBuffer;
        const int BufferPixelCount = 256 * 256;
        internal ThreeByteStripPainter( PdfStripRenderingSurface<byte> surface )
        {
            this.surface = surface;
            // Room for 65536 pixels at four bytes each, so PaintColors's count must stay at or
            // below 65536.
            pixelBuffer = new byte[256 * 256 * 4];
        }

        /// <summary>
        /// Blends the solid Color over each span of the row at that span's coverage. Spans run from
        /// index 1 to SpanCount inclusive. A span at X = 105 on a surface with X1 = 100 starts at
        /// byte 15 of the row.
        /// </summary>
        internal override void PaintScanline( Scanline scanline )
        {
            int y = scanline.Row;
            int spanCount = scanline.SpanCount();
            for (int i = 1; i <= spanCount; i++)
            {
                CoverageSpan span = scanline.Spans[i];
                Blender.BlendThreeChannel( surface.Bitmap[y - surface.Bounds.Y1], (span.X - surface.Bounds.X1) * 3, span.Length, Color, scanline.Coverage, span.CoverageOffset );
            }
        }

        /// <summary>
        /// Each int is split into four bytes: bits 24 to 31 go to slot 3, and the remaining bytes
        /// go to slots 0, 1 and 2 from high to low. So 0x80FF2010 becomes FF 20 10 80 before the
        /// run is blended.
        /// </summary>
        internal override void PaintColors( int x, int y, int count, int[] colors, int colorOffset, byte[] coverage, int coverageOffset )
        {
            for (int i = 0; i < count; i++)
            {
                pixelBuffer[4 * i + 3] = (byte)((colors[colorOffset + i] >> 24) & 0xff);
                pixelBuffer[4 * i + 0] = (byte)((colors[colorOffset + i] >> 16) & 0xff);
                pixelBuffer[4 * i + 1] = (byte)((colors[colorOffset + i] >> 8) & 0xff);
                pixelBuffer[4 * i + 2] = (byte)(colors[colorOffset + i] & 0xff);
            }
            Blender.BlendThreeChannel( surface.Bitmap[y - surface.Bounds.Y1], (x - surface.Bounds.X1) * 3, count, pixelBuffer, 0, coverage, coverageOffset );
        }

        internal override void CopyRegion( PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, IMaskRenderingSurface mask, int maskX )
        {
            byte[][] sourceRows = ((PdfStripRenderingSurface<byte>)source).Bitmap;
            int maskOffset = maskX;
            int maskRowStep = 0;
            byte[][] maskRows;
            // Without a mask, one row of 255s as wide as the source serves every copied row,
            // because maskRowStep 0 makes row * 0 always select it. With a mask, copied row r
            // reads mask row r starting at column maskX.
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
                // Source rows are four bytes per pixel and the destination is three. For example,
                // destX - X1 = 10 starts at byte 30 of the destination row, and
                // sourceX - X1 = 10 starts at byte 40 of the source row.
                Blender.BlendThreeChannel( surface.Bitmap[row + destY - surface.Bounds.Y1], (destX - surface.Bounds.X1) * 3, width, sourceRows[row + sourceY - source.Bounds.Y1], (sourceX - source.Bounds.X1) * 4, maskRows[row * maskRowStep], maskOffset );
            }
        }
    }
}
