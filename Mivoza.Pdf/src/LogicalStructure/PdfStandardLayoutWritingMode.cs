namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The writing mode of a layout attribute (the /WritingMode entry).
	/// </summary>
	public enum PdfStandardLayoutWritingMode
	{
		LeftToRightTopToBottom = 0,
		RightToLeftTopToBottom = 1,
		TopToBottomRightToLeft = 2,
		TopToBottomLeftToRight = 3,
		LeftToRightBottomToTop = 4,
		RightToLeftBottomToTop = 5,
		BottomToTopRightToLeft = 6,
		BottomToTopLeftToRight = 7
	}
}
