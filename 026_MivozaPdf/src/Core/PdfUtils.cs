namespace Mivoza.Pdf.Core
{
    internal static class PdfUtils
    {
    }
}
