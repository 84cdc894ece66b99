namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The type of the content of a rich media annotation.
	/// </summary>
	public enum PdfRichMediaType
	{
		Unknown = 0,
		ThreeD = 1,
		Flash = 2,
		Sound = 3,
		Video = 4
	}
}
