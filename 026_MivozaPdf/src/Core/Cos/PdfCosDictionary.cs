namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosDictionary : PdfCosObject
    {
    }
}
