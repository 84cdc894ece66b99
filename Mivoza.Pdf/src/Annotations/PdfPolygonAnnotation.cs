/*
 * Creates polygon annotations, which reuse the polyline behaviour but use the /Polygon subtype and
 * default to red.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    public class PdfPolygonAnnotation : PdfPolylineAnnotation
    {
        public PdfPolygonAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Polygon;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // In the default constructor, [1 0 0] is red in RGB, and the appearance is built once
            // the subtype, rectangle and color are in place.
            AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            annotationType = PdfAnnotationType.Polygon;
            BuildAppearance();
        }

        internal PdfPolygonAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {
            this.annotationType = PdfAnnotationType.Polygon;
        }
    }
}
