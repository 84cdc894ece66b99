/*
 * Exception with only a message; handlers that catch PdfImageDecodeException also catch it.
 */
namespace Mivoza.Pdf.Imaging.Bmp
{
    public class BmpDecodeException : PdfImageDecodeException
    {
        public BmpDecodeException(string message) : base(message) { }        
    }
}
