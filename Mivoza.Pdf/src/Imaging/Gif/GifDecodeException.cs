namespace Mivoza.Pdf.Imaging.Gif
{
    /// <summary>
    /// Thrown when GIF data cannot be decoded.
    /// </summary>
    public class GifDecodeException : PdfImageDecodeException
    {
        public GifDecodeException(string message)
            : base(message)
        {
        }
    }
}
