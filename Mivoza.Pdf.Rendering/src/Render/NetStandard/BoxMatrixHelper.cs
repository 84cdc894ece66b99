using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Matrix helpers for boxes of PDF objects.
    /// </summary>
    internal static class BoxMatrixHelper
    {
        /// <summary>
        /// Replaces the box (llx, lly, urx, ury) by the bounding box of its transformed corners.
        /// </summary>
        internal static void TransformBox(PdfMatrix matrix, double[] box)
        {
            double[] result = matrix.TransformRectangle(box[0], box[1], box[2], box[3]);
            System.Array.Copy(result, box, 4);
        }

        /// <summary>
        /// The matrix of a six-number array.
        /// </summary>
        internal static PdfMatrix MatrixFromArray(PdfCosArray array)
        {
            double[] values = array.GetNumberArray();
            return new PdfMatrix(values[0], values[1], values[2], values[3], values[4], values[5]);
        }
    }
}
