namespace Mivoza.Pdf.DigitalSignatures
{
    internal class PdfSignatureCosDictionary : Mivoza.Pdf.Core.Cos.PdfCosDictionaryContainer
    {
    }
}
