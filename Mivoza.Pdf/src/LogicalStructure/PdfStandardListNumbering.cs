namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The numbering of a list attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardListNumbering
	{
		None = 0,
		Disc = 1,
		Circle = 2,
		Square = 3,
		Decimal = 4,
		UpperRoman = 5,
		LowerRoman = 6,
		UpperAlpha = 7,
		LowerAlpha = 8
	}
}
