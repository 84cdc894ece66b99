namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Where the first row and column of an image are shown (the values of the EXIF/TIFF Orientation tag).
	/// </summary>
	public enum PdfImageOrientation
	{
		TopLeft = 1,
		TopRight = 2,
		BottomRight = 3,
		BottomLeft = 4,
		LeftTop = 5,
		RightTop = 6,
		RightBottom = 7,
		LeftBottom = 8
	}
}
