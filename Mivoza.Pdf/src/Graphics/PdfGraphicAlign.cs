namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Alignment of a graphic element inside its box.
	/// </summary>
	public enum PdfGraphicAlign
	{
		/// <summary>
		/// Left or top.
		/// </summary>
		Near = 0,
		Left = Near,
		Center = 1,
		/// <summary>
		/// Right or bottom.
		/// </summary>
		Far = 2,
		Right = Far
	}
}
