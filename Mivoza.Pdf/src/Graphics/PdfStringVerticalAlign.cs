namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Vertical alignment of text.
	/// </summary>
	public enum PdfStringVerticalAlign
	{
		Top,
		Middle,
		Bottom
	}
}
