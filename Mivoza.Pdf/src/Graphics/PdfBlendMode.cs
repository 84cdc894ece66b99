namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Blend modes of the transparency model; members carry the PDF names (/BM).
	/// </summary>
	public enum PdfBlendMode
	{
		Normal,
		Multiply,
		Screen,
		Overlay,
		Darken,
		Lighten,
		ColorDodge,
		ColorBurn,
		HardLight,
		SoftLight,
		Difference,
		Exclusion,
		Hue,
		Saturation,
		Color,
		Luminosity,
		/// <summary>
		/// A blend mode that is not supported.
		/// </summary>
		Unknown
	}
}
