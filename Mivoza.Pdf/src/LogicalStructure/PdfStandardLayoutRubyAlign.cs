namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The ruby text alignment of a layout attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutRubyAlign
	{
		Start = 0,
		Center = 1,
		End = 2,
		Justify = 3,
		Distribute = 4
	}
}
