namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosNumber : PdfCosObject
    {
    }
}
