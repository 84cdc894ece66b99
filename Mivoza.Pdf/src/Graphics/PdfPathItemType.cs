namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The kind of a path construction item.
	/// </summary>
	public enum PdfPathItemType
	{
		MoveTo,
		LineTo,
		CCurveTo,
		VCurveTo,
		YCurveTo,
		Rectangle,
		CloseSubpath
	}
}
