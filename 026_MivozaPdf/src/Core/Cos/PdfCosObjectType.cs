namespace Mivoza.Pdf.Core.Cos
{
    public enum PdfCosObjectType
    {
    }
}
