namespace Mivoza.Pdf.Core.Security
{
    public enum PdfEncryptionAlgorithm
    {
    }
}
