namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The state of a text annotation.
	/// </summary>
	public enum PdfTextAnnotationState
	{
		NoState = 0,
		Marked = 1,
		Unmarked = 2,
		Accepted = 3,
		Rejected = 4,
		Cancelled = 5,
		Completed = 6,
		None = 7
	}
}
