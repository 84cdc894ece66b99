namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosName : PdfCosObject
    {
    }
}
