namespace Mivoza.Pdf.Core
{
    public class PdfImageStream : PdfStream
    {
    }
}
