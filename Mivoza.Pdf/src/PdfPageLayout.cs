namespace Mivoza.Pdf
{
    /// <summary>
    /// Page layout of a viewer when the document is opened (/PageLayout); each member is the PDF name.
    /// </summary>
    public enum PdfPageLayout
    {
        SinglePage,
        OneColumn,
        TwoColumnLeft,
        TwoColumnRight,
        TwoPageLeft,
        TwoPageRight
    }
}
