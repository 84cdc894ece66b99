using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// How an image or form is mirrored when drawn.
	/// </summary>
	[Flags]
	public enum PdfFlipDirection
	{
		NoFlip = 0,
		HorizontalFlip = 1,
		VerticalFlip = 2
	}
}
