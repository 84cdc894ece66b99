namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Thrown when the encryption of a file is not supported or not valid.
    /// </summary>
    public class PdfEncryptionException : PdfException
    {
        public PdfEncryptionException(string message)
            : base(message)
        {
        }
    }
}
