using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    /// <summary>
    /// Base of the ordered dithering filters: the threshold of a pixel is taken from a matrix that
    /// repeats over the image.
    /// </summary>
    public class PdfOrderedDitheringFilter : PdfBinarizationFilter
    {
        private byte[,] matrix;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfOrderedDitheringFilter"/> class.
        /// </summary>
        /// <param name="matrix">Thresholds, indexed by row and column modulo the matrix size.</param>
        protected PdfOrderedDitheringFilter(byte[,] matrix)
        {
            this.matrix = matrix;
        }

        internal override void BinarizeToBitonalBitmap(PdfByteRenderingSurface source, PdfBlackWhiteRenderingSurface destination)
        {
            BitonalRows.Convert(source, destination, Row);
        }

        internal override void BinarizeToBitonalBitmap(PdfGray8StripRenderingSurface source, PdfBlackWhiteStripRenderingSurface destination)
        {
            BitonalRows.Convert(source, destination, Row);
        }

        private void Row(int y, byte[] gray, int width, byte[] bits)
        {
            int rows = matrix.GetLength(0);
            int columns = matrix.GetLength(1);
            for (int x = 0; x < width; x++)
            {
                if (gray[x] > matrix[y % rows, x % columns])
                {
                    bits[x >> 3] |= (byte)(0x80 >> (x & 7));
                }
            }
        }
    }
}
