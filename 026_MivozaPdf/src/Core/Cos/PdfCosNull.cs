namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosNull : PdfCosObject
    {
    }
}
