namespace Mivoza.Pdf
{
    /// <summary>
    /// Where new graphics of a loaded page are drawn relative to its existing content.
    /// </summary>
    public enum PdfPageGraphicsPosition
    {
        OverExistingPageContent,
        UnderExistingPageContent
    }
}
