namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosBoolean : PdfCosObject
    {
    }
}
