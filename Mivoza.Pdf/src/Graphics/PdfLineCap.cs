namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Line cap style; the value is the operand of the J operator.
	/// </summary>
	public enum PdfLineCap
	{
		/// <summary>
		/// Butt cap.
		/// </summary>
		Flat = 0,
		Butt = Flat,
		Round = 1,
		/// <summary>
		/// Projecting square cap.
		/// </summary>
		Square = 2
	}
}
