namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosIndirectReference : PdfCosObject
    {
    }
}
