namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// The predefined actions of a named action.
	/// </summary>
	public enum PdfActionName
	{
		NextPage = 0,
		PrevPage = 1,
		FirstPage = 2,
		LastPage = 3,
		Print = 4
	}
}
