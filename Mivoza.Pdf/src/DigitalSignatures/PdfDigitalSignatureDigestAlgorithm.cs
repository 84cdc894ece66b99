namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// The digest algorithm of a digital signature.
	/// </summary>
	public enum PdfDigitalSignatureDigestAlgorithm
	{
		Unknown = 0,
		SHA1 = 1,
		SHA256 = 2,
		SHA384 = 3,
		SHA512 = 4
	}
}
