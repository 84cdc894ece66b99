namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The checked state of a form field in a print field attribute.
	/// </summary>
	public enum PdfStandardPrintFieldChecked
	{
		Off = 0,
		On = 1,
		Neutral = 2
	}
}
