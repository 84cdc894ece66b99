using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    /// <summary>
    /// Binarization by a fixed threshold: gray values (0 to 255) at or above the threshold become
    /// white, darker ones black.
    /// </summary>
    public class PdfThresholdFilter : PdfBinarizationFilter
    {
        private double threshold;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfThresholdFilter"/> class.
        /// </summary>
        /// <param name="threshold">Gray level, 0 to 255, from which a pixel is white.</param>
        public PdfThresholdFilter(double threshold)
        {
            this.threshold = threshold;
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
            for (int x = 0; x < width; x++)
            {
                if (gray[x] >= threshold)
                {
                    bits[x >> 3] |= (byte)(0x80 >> (x & 7));
                }
            }
        }
    }
}
