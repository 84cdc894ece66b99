namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// The visibility of a field widget.
	/// </summary>
	public enum PdfFieldWidgetVisibility
	{
		Visible = 0,
		Hidden = 1,
		VisibleNonPrintable = 2,
		HiddenPrintable = 3,
		Invisible = 4
	}
}
