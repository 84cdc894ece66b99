namespace Mivoza.Pdf.Imaging.Gif
{
    public class GifDecodeException : Mivoza.Pdf.Imaging.PdfImageDecodeException
    {
    }
}
