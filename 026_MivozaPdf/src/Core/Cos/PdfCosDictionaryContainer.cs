namespace Mivoza.Pdf.Core.Cos
{
    public class PdfCosDictionaryContainer : PdfCosDictionary
    {
    }
}
