namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosBinaryString : PdfCosString
    {
    }
}
