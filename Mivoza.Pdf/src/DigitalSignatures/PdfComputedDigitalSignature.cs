using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// A digital signature read from a signed field: its signature dictionary as stored.
    /// </summary>
    public class PdfComputedDigitalSignature : PdfBaseDigitalSignature
    {
        internal PdfComputedDigitalSignature(PdfCosDictionary signatureDictionary)
        {
            PdfSignatureCosDictionary dictionary = new PdfSignatureCosDictionary();
            foreach (string key in signatureDictionary.Keys)
            {
                dictionary[key] = signatureDictionary[key];
            }
            SignatureDictionaryAsync = dictionary;
        }
    }
}
