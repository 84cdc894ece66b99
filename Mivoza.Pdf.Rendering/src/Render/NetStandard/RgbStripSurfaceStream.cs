/*
 * Exposes a surface's processed rows as a readable byte stream of width times bytes-per-pixel
 * bytes a row. Each Read turns the stream position into a row and column, fetches that whole row
 * into a reused buffer and copies the requested part, moving across rows until the count is met or
 * the stream ends.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Reads the rows of an RGB strip surface, three bytes a pixel, as one stream.
    /// </summary>
    class RgbStripSurfaceStream : ChunkedSurfaceStream
    {
        private readonly int bytesPerPixel;
        private byte[] row = new byte[0];

        internal RgbStripSurfaceStream(PdfRgbStripRenderingSurface surface)
            : this(surface, 3)
        {
        }

        protected RgbStripSurfaceStream(PdfRenderingSurface surface, int bytesPerPixel)
            : base(surface)
        {
            this.bytesPerPixel = bytesPerPixel;
            // length is stored here and refreshed each time Length is read, which Read does first.
            length = (long)surface.PixelWidth * bytesPerPixel * surface.PixelHeight;
        }

        /// <summary>
        /// Follows the surface size, which may change after the stream is made.
        /// </summary>
        public override long Length
        {
            get
            {
                length = (long)surface.PixelWidth * bytesPerPixel * surface.PixelHeight;
                return length;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int rowLength = surface.PixelWidth * bytesPerPixel;
            if (Length == 0 || position >= length)
            {
                return 0;
            }
            if (row.Length < rowLength)
            {
                row = new byte[rowLength];
            }
            int read = (int)Math.Min(length - position, count);
            int done = 0;
            while (done < read)
            {
                int y = (int)(position / rowLength);
                int x = (int)(position % rowLength);
                // The whole row is fetched again even when only part is copied; position 302 with
                // a 300-byte row gives row 1, column 2.
                surface.ReadProcessedImageLine(y, row, 0, rowLength);
                int part = Math.Min(rowLength - x, read - done);
                Array.Copy(row, x, buffer, offset + done, part);
                done += part;
                position += part;
            }
            return read;
        }
    }
}
