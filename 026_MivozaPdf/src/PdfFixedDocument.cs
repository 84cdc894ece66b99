namespace Mivoza.Pdf
{
    public class PdfFixedDocument
    {
    }
}
