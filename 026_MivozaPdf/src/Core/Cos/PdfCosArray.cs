namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosArray : PdfCosObject
    {
    }
}
