namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The kind of a text markup annotation.
	/// </summary>
	public enum PdfTextMarkupAnnotationType
	{
		Highlight = 0,
		Underline = 1,
		Squiggly = 2,
		StrikeOut = 3
	}
}
