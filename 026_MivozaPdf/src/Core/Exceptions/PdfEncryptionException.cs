namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfEncryptionException : System.Exception
    {
    }
}
