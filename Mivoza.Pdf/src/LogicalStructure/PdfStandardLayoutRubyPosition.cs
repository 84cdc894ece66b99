namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The ruby text position of a layout attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutRubyPosition
	{
		Before = 0,
		After = 1,
		Warichu = 2,
		Inline = 3
	}
}
