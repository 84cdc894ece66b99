namespace Mivoza.Pdf
{
    public class PdfPageInfo
    {
    }
}
