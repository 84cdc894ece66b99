namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Encryption algorithm of a PDF file.
    /// </summary>
    public enum PdfEncryptionAlgorithm
    {
        None,
        RC4,
        AES,
        Unknown
    }
}
