namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The symbol drawn at the end of a line annotation.
	/// </summary>
	public enum PdfLineEndSymbol
	{
		None = 0,
		Square = 1,
		Circle = 2,
		Diamond = 3,
		OpenArrow = 4,
		ClosedArrow = 5,
		Butt = 6,
		ROpenArrow = 7,
		RClosedArrow = 8,
		Slash = 9
	}
}
