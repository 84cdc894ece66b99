namespace Mivoza.Pdf.Core
{
    internal class PdfXrefEntry
    {
    }
}
