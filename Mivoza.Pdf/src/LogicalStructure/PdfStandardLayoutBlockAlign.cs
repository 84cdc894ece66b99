namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The block alignment of a layout attribute; the names are the PDF names.
	/// </summary>
	public enum PdfStandardLayoutBlockAlign
	{
		Before = 0,
		Middle = 1,
		After = 2,
		Justify = 3
	}
}
