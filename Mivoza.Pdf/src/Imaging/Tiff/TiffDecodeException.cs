namespace Mivoza.Pdf.Imaging.Tiff
{
    /// <summary>
    /// An exception that is thrown when the system cannot decode a TIFF image.
    /// </summary>
    public class TiffDecodeException : PdfImageDecodeException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TiffDecodeException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public TiffDecodeException(string message) : base(message)
        {
        }

    }
}
