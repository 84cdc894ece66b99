namespace Mivoza.Pdf
{
    public enum PdfPageTabOrder
    {
    }
}
