using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
    /// <summary>
    /// Base of the error diffusion filters. Each pixel becomes black or white, and the difference
    /// to its gray value is spread over the neighbours not yet done: the first row of the
    /// distribution starts right of the pixel, each following row is centred under it. The weights
    /// are divided by the smallest power of two not below their sum.
    /// </summary>
    public class PdfErrorDiffusionDitheringFilter : PdfBinarizationFilter
    {
        private int[][] distribution;
        private int divisor;
        private int[][] errors;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfErrorDiffusionDitheringFilter"/> class.
        /// </summary>
        /// <param name="distribution">Weights of the error, by row below the pixel.</param>
        protected PdfErrorDiffusionDitheringFilter(int[][] distribution)
        {
            this.distribution = distribution;
            int sum = 0;
            foreach (int[] row in distribution)
            {
                foreach (int weight in row)
                {
                    sum += weight;
                }
            }
            divisor = 1;
            while (divisor < sum)
            {
                divisor <<= 1;
            }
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
            // errors[r] gathers the error for the row r below the current one (r = 0 is the
            // current row), with a margin of 2 pixels at each side.
            if (y == 0 || errors == null || errors[0].Length != width + 4)
            {
                errors = new int[distribution.Length][];
                for (int i = 0; i < errors.Length; i++)
                {
                    errors[i] = new int[width + 4];
                }
            }
            int[] row = errors[0];
            for (int x = 0; x < width; x++)
            {
                int value = gray[x] + row[x + 2] / divisor;
                int error = value;
                if (value >= 128)
                {
                    bits[x >> 3] |= (byte)(0x80 >> (x & 7));
                    error = value - 255;
                }
                for (int r = 0; r < distribution.Length; r++)
                {
                    int[] weights = distribution[r];
                    int first = r == 0 ? x + 3 : x + 2 - (weights.Length - 1) / 2;
                    for (int i = 0; i < weights.Length && first + i < row.Length; i++)
                    {
                        errors[r][first + i] += error * weights[i];
                    }
                }
            }
            // The next row's errors move to the front; the finished row is cleared for reuse.
            for (int r = 1; r < errors.Length; r++)
            {
                errors[r - 1] = errors[r];
            }
            Array.Clear(row, 0, row.Length);
            errors[errors.Length - 1] = row;
        }
    }
}
