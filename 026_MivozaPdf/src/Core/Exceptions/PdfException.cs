namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfException : System.Exception
    {
    }
}
