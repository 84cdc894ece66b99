namespace Mivoza.Pdf.Core
{
    internal static class PdfDateUtils
    {
    }
}
