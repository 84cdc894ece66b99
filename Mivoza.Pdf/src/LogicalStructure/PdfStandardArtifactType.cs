namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The type of an artifact; the names are the PDF names.
	/// </summary>
	public enum PdfStandardArtifactType
	{
		Pagination = 0,
		Layout = 1,
		Page = 2,
		Background = 3
	}
}
