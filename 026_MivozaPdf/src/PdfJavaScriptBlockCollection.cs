namespace Mivoza.Pdf
{
    public class PdfJavaScriptBlockCollection
    {
    }
}
