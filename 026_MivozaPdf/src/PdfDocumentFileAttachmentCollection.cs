namespace Mivoza.Pdf
{
    public class PdfDocumentFileAttachmentCollection
    {
    }
}
