namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The inline alignment of a layout attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutInlineAlign
	{
		Start = 0,
		Center = 1,
		End = 2
	}
}
