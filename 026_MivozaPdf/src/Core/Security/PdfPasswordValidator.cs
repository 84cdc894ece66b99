namespace Mivoza.Pdf.Core.Security
{
    internal static class PdfPasswordValidator
    {
    }
}
