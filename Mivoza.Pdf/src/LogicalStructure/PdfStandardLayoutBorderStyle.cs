namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// A border style of a layout attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutBorderStyle
	{
		None = 0,
		Hidden = 1,
		Dotted = 2,
		Dashed = 3,
		Solid = 4,
		Double = 5,
		Groove = 6,
		Ridge = 7,
		Inset = 8,
		Outset = 9
	}
}
