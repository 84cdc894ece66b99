namespace Mivoza.Pdf.Core
{
    public class PdfBlockStream : PdfStream
    {
    }
}
