namespace Mivoza.Pdf
{
    public enum PdfPrintScaling
    {
    }
}
