namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// The format an extracted image is saved in.
	/// </summary>
	public enum PdfVisualImageSaveFormat
	{
		Native = 0,
		Raw = 1,
		Png = 2,
		Tiff = 3,
		TiffZipCompressed = 4,
		TiffLzwCompressed = 5
	}
}
