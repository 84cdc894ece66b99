namespace Mivoza.Pdf.Imaging
{
    /// <summary>
    /// Base class of the exceptions thrown when image data cannot be decoded.
    /// </summary>
    public class PdfImageDecodeException : Mivoza.Pdf.Core.Exceptions.PdfException
    {
        public PdfImageDecodeException(string message)
            : base(message)
        {
        }
    }
}
