namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Where the human readable text of a barcode is drawn.
	/// </summary>
	public enum PdfBarcodeTextPosition
	{
		None,
		Top,
		Bottom,
		TopEmbedded,
		BottomEmbedded
	}
}
