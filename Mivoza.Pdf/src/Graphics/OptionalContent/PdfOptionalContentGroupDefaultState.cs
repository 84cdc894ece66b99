namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// The initial state of an optional content group.
	/// </summary>
	public enum PdfOptionalContentGroupDefaultState
	{
		None = 0,
		On = 1,
		Off = 2
	}
}
