namespace Mivoza.Pdf
{
    public enum PdfPageLayout
    {
    }
}
