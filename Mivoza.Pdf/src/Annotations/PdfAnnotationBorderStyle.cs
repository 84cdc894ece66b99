namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The style of an annotation border.
	/// </summary>
	public enum PdfAnnotationBorderStyle
	{
		Solid = 0,
		Dashed = 1,
		Beveled = 2,
		Inset = 3,
		Underline = 4
	}
}
