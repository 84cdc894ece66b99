namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Text rendering mode; the value is the operand of the Tr operator.
	/// </summary>
	public enum PdfTextRenderingMode
	{
		/// <summary>
		/// The mode follows the pen and brush given to the drawing call.
		/// </summary>
		Default = -1,
		FillText = 0,
		StrokeText = 1,
		FillStrokeText = 2,
		FillThenStrokeText = 2,
		FillAndClipText = 4,
		FillTextAndAddToClipingPath = 4,
		StrokeAndClipText = 5,
		StrokeTextAndAddToClipingPath = 5,
		FillStrokeAndClipText = 6,
		FillThenStrokeTextAndAddToClipingPath = 6,
		AddTextToClipingPath = 7
	}
}
