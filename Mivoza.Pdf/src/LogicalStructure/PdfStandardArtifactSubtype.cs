namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The subtype of an artifact; the names are the PDF names.
	/// </summary>
	public enum PdfStandardArtifactSubtype
	{
		Unknown = 0,
		Header = 1,
		Footer = 2,
		Watermark = 3
	}
}
