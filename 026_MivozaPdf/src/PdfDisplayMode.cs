namespace Mivoza.Pdf
{
    public enum PdfDisplayMode
    {
    }
}
