namespace Mivoza.Pdf
{
    public class PdfPageLabelingRangeCollection
    {
    }
}
