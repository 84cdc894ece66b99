namespace Mivoza.Pdf
{
    public enum PdfPageGraphicsPosition
    {
    }
}
