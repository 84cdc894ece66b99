namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// The signed bytes of a document (the byte ranges around the signature contents) that a
    /// signature's hash is computed over.
    /// </summary>
    internal class PdfSignatureDataStream
    {
    }
}
