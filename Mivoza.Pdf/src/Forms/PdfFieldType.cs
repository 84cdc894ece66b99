namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// The type of a form field.
	/// </summary>
	public enum PdfFieldType
	{
		Unknown = 0,
		TextBox = 1,
		CheckBox = 2,
		RadioButton = 3,
		PushButton = 4,
		ComboBox = 5,
		ListBox = 6,
		Signature = 7
	}
}
