namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Line join style; the value is the operand of the j operator.
	/// </summary>
	public enum PdfLineJoin
	{
		Miter = 0,
		Round = 1,
		Bevel = 2
	}
}
