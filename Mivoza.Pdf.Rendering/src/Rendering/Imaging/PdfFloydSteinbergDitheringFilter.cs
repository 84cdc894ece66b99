namespace Mivoza.Pdf.Rendering.Imaging
{
    /// <summary>
    /// Floyd-Steinberg error diffusion: 7/16 of the error to the right, 3/16, 5/16 and 1/16 to the
    /// three pixels below.
    /// </summary>
    public class PdfFloydSteinbergDitheringFilter : PdfErrorDiffusionDitheringFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFloydSteinbergDitheringFilter"/> class.
        /// </summary>
        public PdfFloydSteinbergDitheringFilter()
            : base(new int[][] { new int[] { 7 }, new int[] { 3, 5, 1 } })
        {
        }
    }
}
