namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfUnsupportedDataException : System.Exception
    {
    }
}
