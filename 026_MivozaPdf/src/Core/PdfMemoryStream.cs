namespace Mivoza.Pdf.Core
{
    internal class PdfMemoryStream : PdfStream
    {
    }
}
