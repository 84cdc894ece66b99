using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// A circle (ellipse) annotation read from a file; its appearance stream is kept as stored.
    /// </summary>
    public class PdfCircleAnnotation : PdfMarkupAnnotation
    {
        internal PdfCircleAnnotation(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            annotationType = PdfAnnotationType.Circle;
        }
    }
}
