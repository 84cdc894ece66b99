namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// How a push button is highlighted when clicked.
	/// </summary>
	public enum PdfPushButtonHighlightMode
	{
		None = 0,
		Invert = 1,
		Outline = 2,
		Push = 3
	}
}
