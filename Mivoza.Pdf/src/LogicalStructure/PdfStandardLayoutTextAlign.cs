namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The text alignment of a layout attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutTextAlign
	{
		Start = 0,
		Center = 1,
		End = 2,
		Justify = 3
	}
}
