using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// A closed polygon; it reuses the polyline behaviour with only the subtype and type changed.
    /// </summary>
    public class PdfPolygonAnnotation : PdfPolylineAnnotation
    {
        public PdfPolygonAnnotation()
        {
            GenerateEditor[PdfNames.Subtype] = PdfNames.Polygon;
            GenerateEditor[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // New polygons start red with a 1x1 rectangle, and the appearance is built at once so
            // the annotation is never left without one.
            GenerateEditor[PdfNames.C] = new PdfCosArray(new double[] { 1, 0, 0 });
            annotationType = PdfAnnotationType.Polygon;
            EnableDialog();
        }

        internal PdfPolygonAnnotation(PdfCosDictionary address) : base(address)
        {
            // An existing dictionary keeps its own color and appearance.
            this.annotationType = PdfAnnotationType.Polygon;
        }
    }
}
