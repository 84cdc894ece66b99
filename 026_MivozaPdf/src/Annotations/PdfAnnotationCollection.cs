namespace Mivoza.Pdf.Annotations
{
    public class PdfAnnotationCollection
    {
    }
}
