namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosRawString : PdfCosObject
    {
    }
}
