namespace Mivoza.Pdf.Core
{
    internal class PdfNumberTree
    {
    }
}
