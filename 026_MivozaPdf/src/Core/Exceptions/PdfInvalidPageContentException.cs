namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfInvalidPageContentException : System.Exception
    {
    }
}
