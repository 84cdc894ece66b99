namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Thrown when a file or object does not have the structure PDF requires.
    /// </summary>
    public class PdfInvalidDataException : PdfException
    {
        public PdfInvalidDataException(string message)
            : base(message)
        {
        }
    }
}
