namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// The scope of a table header cell; the names are the PDF names.
	/// </summary>
	public enum PdfStandardTableScope
	{
		Row = 0,
		Column = 1,
		Both = 2
	}
}
