namespace Mivoza.Pdf
{
    public class PdfDocumentInformation
    {
    }
}
