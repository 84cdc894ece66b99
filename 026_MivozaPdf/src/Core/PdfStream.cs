namespace Mivoza.Pdf.Core
{
    public abstract class PdfStream : System.IO.Stream
    {
    }
}
