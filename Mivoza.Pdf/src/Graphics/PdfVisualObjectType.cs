namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The kind of a visual object extracted from page content.
	/// </summary>
	public enum PdfVisualObjectType
	{
		Text,
		Path,
		Image,
		FormXObject,
		Shading
	}
}
