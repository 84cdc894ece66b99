namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Interpolation mode for optimized sampled function.
	/// </summary>
	public enum PdfFunctionInterpolationMode
	{
		/// <summary>
		/// Specifies to use linear interpolation between the sample values.
		/// </summary>
		Linear = 1,
		/// <summary>
		/// Specifies to use a cubic spline to interpolate between the sample values.
		/// </summary>
		CubicSpline = 3
	}
}
