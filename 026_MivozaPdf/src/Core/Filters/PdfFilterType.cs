namespace Mivoza.Pdf.Core.Filters
{
    public enum PdfFilterType
    {
    }
}
