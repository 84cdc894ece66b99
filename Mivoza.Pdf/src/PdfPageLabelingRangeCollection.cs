namespace Mivoza.Pdf
{
    /// <summary>
    /// The page labelling ranges of a document (/PageLabels).
    /// </summary>
    public class PdfPageLabelingRangeCollection
    {
    }
}
