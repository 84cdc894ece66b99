namespace Mivoza.Pdf
{
    public class PdfOutlineItem
    {
    }
}
