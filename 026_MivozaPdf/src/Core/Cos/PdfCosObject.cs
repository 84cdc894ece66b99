namespace Mivoza.Pdf.Core.Cos
{
    public abstract class PdfCosObject
    {
    }
}
