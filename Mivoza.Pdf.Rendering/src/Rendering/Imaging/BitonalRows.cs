using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    /// <summary>
    /// Walks the rows of a gray surface and packs the bits a filter decides for each row into a
    /// black-and-white surface: eight pixels a byte, first pixel in the high bit, 1 for white.
    /// </summary>
    internal static class BitonalRows
    {
        /// <summary>
        /// Decides the bits of row y from its gray values.
        /// </summary>
        internal delegate void RowFilter(int y, byte[] gray, int width, byte[] bits);

        internal static void Convert(PdfByteRenderingSurface source, PdfBlackWhiteRenderingSurface destination, RowFilter filter)
        {
            int width = Math.Min(source.PixelWidth, destination.PixelWidth);
            int height = Math.Min(source.PixelHeight, destination.PixelHeight);
            int rowBytes = (destination.PixelWidth + 7) / 8;
            byte[] gray = new byte[width];
            byte[] bits = new byte[rowBytes];
            for (int y = 0; y < height; y++)
            {
                Buffer.BlockCopy(source.Bitmap, y * source.PixelWidth, gray, 0, width);
                Array.Clear(bits, 0, rowBytes);
                filter(y, gray, width, bits);
                Buffer.BlockCopy(bits, 0, destination.Bitmap, y * rowBytes, rowBytes);
            }
        }

        internal static void Convert(PdfGray8StripRenderingSurface source, PdfBlackWhiteStripRenderingSurface destination, RowFilter filter)
        {
            int width = Math.Min(source.PixelWidth, destination.PixelWidth);
            int height = Math.Min(source.PixelHeight, destination.PixelHeight);
            byte[] gray = new byte[width];
            for (int y = 0; y < height; y++)
            {
                Buffer.BlockCopy(source.Bitmap[y], 0, gray, 0, width);
                byte[] bits = destination.Bitmap[y];
                Array.Clear(bits, 0, bits.Length);
                filter(y, gray, width, bits);
            }
        }
    }
}
