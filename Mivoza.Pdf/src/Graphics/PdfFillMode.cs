namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the rule that decides which areas of a path are filled.
	/// </summary>
	public enum PdfFillMode
	{
		/// <summary>
		/// Nonzero winding number rule.
		/// </summary>
		NonZeroWinding,
		Winding = NonZeroWinding,
		NormalWinding = NonZeroWinding,
		/// <summary>
		/// Even-odd rule.
		/// </summary>
		EvenOdd,
		EvenOddRule = EvenOdd
	}
}
