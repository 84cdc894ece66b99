using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Reads number arrays of PDF objects.
    /// </summary>
    internal static class NumberArrayReader
    {
        /// <summary>
        /// The elements of the array as numbers (non-numbers give 0); null for no array.
        /// </summary>
        internal static double[] ToNumbers(PdfCosArray array)
        {
            return array == null ? null : array.GetNumberArray();
        }
    }
}
