namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The text decoration of a layout attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutTextDecorationType
	{
		None = 0,
		Underline = 1,
		Overline = 2,
		LineThrough = 3
	}
}
