namespace Mivoza.Pdf.Actions
{
	/// <summary>
	/// The format of the data sent by a submit-form action.
	/// </summary>
	public enum PdfSubmitDataFormat
	{
		FDF = 0,
		HTML = 1,
		XFDF = 2,
		Pdf = 3
	}
}
