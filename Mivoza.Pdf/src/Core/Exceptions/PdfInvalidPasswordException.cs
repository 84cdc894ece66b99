namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Thrown when an encrypted file is opened with a password that is not valid.
    /// </summary>
    public class PdfInvalidPasswordException : PdfException
    {
        public PdfInvalidPasswordException(string message)
            : base(message)
        {
        }
    }
}
