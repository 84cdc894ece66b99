namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfInvalidPasswordException : System.Exception
    {
    }
}
