namespace Mivoza.Pdf
{
    public class PdfDocument
    {
    }
}
