namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// When an optional content group is shown on screen.
	/// </summary>
	public enum PdfOptionalContentGroupVisibilityState
	{
		VisibleWhenOn = 0,
		AlwaysVisible = 1,
		NeverVisible = 2
	}
}
