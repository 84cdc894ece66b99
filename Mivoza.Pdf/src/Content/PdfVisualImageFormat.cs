namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// The form in which the data of an extracted image is stored in the file.
	/// </summary>
	public enum PdfVisualImageFormat
	{
		Raw = 0,
		Jpeg = 1,
		Jpeg2000 = 2
	}
}
