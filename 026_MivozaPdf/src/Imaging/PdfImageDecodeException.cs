namespace Mivoza.Pdf.Imaging
{
    public class PdfImageDecodeException : System.Exception
    {
    }
}
