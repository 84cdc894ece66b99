namespace Mivoza.Pdf
{
    public enum PdfPageLoadingState
    {
    }
}
