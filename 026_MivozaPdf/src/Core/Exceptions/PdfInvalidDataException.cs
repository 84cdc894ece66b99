namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfInvalidDataException : System.Exception
    {
    }
}
