namespace Mivoza.Pdf
{
    public enum PdfVersion
    {
    }
}
