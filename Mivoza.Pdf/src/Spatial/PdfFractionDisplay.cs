namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Specifies fractional unit display options.
	/// </summary>
	public enum PdfFractionDisplay
	{
		/// <summary>
		/// Decimal point.
		/// </summary>
		Decimal = 0,
		/// <summary>
		/// Fraction.
		/// </summary>
		Fraction = 1,
		/// <summary>
		/// Round fractional part of unit.
		/// </summary>
		Round = 2,
		/// <summary>
		/// Truncate fractional part of unit.
		/// </summary>
		Truncate = 3
	}
}
