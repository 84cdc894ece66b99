namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The placement of a structure element; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutPlacement
	{
		Block = 0,
		Inline = 1,
		Before = 2,
		Start = 3,
		End = 4
	}
}
