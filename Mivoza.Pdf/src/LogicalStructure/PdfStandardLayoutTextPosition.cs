namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The position of text relative to the baseline.
	/// </summary>
	public enum PdfStandardLayoutTextPosition
	{
		Normal = 0,
		Superscript = 1,
		Subscript = 2
	}
}
