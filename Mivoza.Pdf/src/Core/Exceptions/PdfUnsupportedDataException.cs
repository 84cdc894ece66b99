namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Thrown for data the library does not support.
    /// </summary>
    public class PdfUnsupportedDataException : PdfException
    {
        public PdfUnsupportedDataException(string message)
            : base(message)
        {
        }
    }
}
