namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// When an optional content group is printed.
	/// </summary>
	public enum PdfOptionalContentGroupPrintState
	{
		PrintWhenVisible = 0,
		AlwaysPrint = 1,
		NeverPrint = 2
	}
}
