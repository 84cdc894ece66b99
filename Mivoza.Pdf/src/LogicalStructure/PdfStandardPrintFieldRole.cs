namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The role of a form field in a print field attribute.
	/// </summary>
	public enum PdfStandardPrintFieldRole
	{
		NotSet = 0,
		Radiobutton = 1,
		Checkbox = 2,
		Pushbutton = 3,
		Textbox = 4,
		Listbox = 5
	}
}
