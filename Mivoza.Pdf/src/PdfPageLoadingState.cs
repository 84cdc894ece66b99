namespace Mivoza.Pdf
{
    /// <summary>
    /// Graphics flags for pages of a loaded document (see PdfPage.ViewDisk): Lazy creates no
    /// graphics, Empty adds an empty overlay content stream that Graphics draws to.
    /// </summary>
    internal static class PdfPageLoadingState
    {
        internal const int Lazy = 0;
        internal const int Empty = 1;
    }
}
