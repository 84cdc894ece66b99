namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Thrown when flow content cannot be laid out in the available space.
    /// </summary>
    public class PdfInvalidFlowLayoutException : PdfException
    {
        public PdfInvalidFlowLayoutException(string message)
            : base(message)
        {
        }
    }
}
