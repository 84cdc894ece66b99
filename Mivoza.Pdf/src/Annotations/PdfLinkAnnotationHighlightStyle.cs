namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// How a link annotation is highlighted when clicked.
	/// </summary>
	public enum PdfLinkAnnotationHighlightStyle
	{
		None = 0,
		Invert = 1,
		Outline = 2,
		Push = 3
	}
}
