namespace Mivoza.Pdf.Utilities
{
    public class PdfMerger
    {
    }
}
