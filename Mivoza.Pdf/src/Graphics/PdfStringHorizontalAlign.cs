namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Horizontal alignment of text; the value is the /Q quadding of form fields.
	/// </summary>
	public enum PdfStringHorizontalAlign
	{
		Left = 0,
		Center,
		Right,
		Justified
	}
}
