namespace Mivoza.Pdf
{
    public enum PdfDuplexPrinting
    {
    }
}
