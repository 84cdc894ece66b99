namespace Mivoza.Pdf
{
    public class PdfOutlineItemCollection
    {
    }
}
