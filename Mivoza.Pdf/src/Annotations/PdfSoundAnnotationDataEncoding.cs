namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The encoding of the samples of a sound annotation.
	/// </summary>
	public enum PdfSoundAnnotationDataEncoding
	{
		Raw = 0,
		Signed = 1,
		MuLaw = 2,
		ALaw = 3
	}
}
