namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Where the caption of a push button goes relative to its icon.
	/// </summary>
	public enum PdfPushButtonIconLayout
	{
		NoIcon = 0,
		IconOnly = 1,
		IconTop = 2,
		IconBottom = 3,
		IconLeft = 4,
		IconRight = 5,
		IconOverlay = 6
	}
}
