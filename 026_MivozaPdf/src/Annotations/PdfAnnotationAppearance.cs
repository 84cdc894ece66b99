using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// An appearance stream of an annotation: a form XObject drawn in the annotation's rectangle.
    /// </summary>
    public class PdfAnnotationAppearance : PdfFormXObject
    {
        /// <summary>
        /// Creates an empty appearance of the given size in points.
        /// </summary>
        public PdfAnnotationAppearance(double width, double height)
            : base(width, height)
        {
        }

        /// <summary>
        /// Wraps an appearance stream read from a file.
        /// </summary>
        internal PdfAnnotationAppearance(PdfCosStream appearanceStream)
            : base(appearanceStream)
        {
        }
    }
}
