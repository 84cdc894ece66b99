namespace Mivoza.Pdf.Core.Exceptions
{
    public class PdfInvalidFlowLayoutException : System.Exception
    {
    }
}
