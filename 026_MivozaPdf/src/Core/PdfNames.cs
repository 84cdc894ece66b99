namespace Mivoza.Pdf.Core
{
    public static class PdfNames
    {
    }
}
