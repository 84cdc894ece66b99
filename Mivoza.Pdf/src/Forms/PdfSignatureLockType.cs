namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Which fields a signature locks.
	/// </summary>
	public enum PdfSignatureLockType
	{
		All = 0,
		Include = 1,
		Exclude = 2
	}
}
