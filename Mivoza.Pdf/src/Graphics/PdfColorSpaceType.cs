namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies the family of a color space.
	/// </summary>
	public enum PdfColorSpaceType
	{
		/// <summary>
		/// DeviceGray.
		/// </summary>
		Gray,
		DeviceGray = Gray,
		/// <summary>
		/// DeviceRGB.
		/// </summary>
		Rgb,
		DeviceRgb = Rgb,
		/// <summary>
		/// DeviceCMYK.
		/// </summary>
		Cmyk,
		DeviceCmyk = Cmyk,
		/// <summary>
		/// CIE-based CalGray.
		/// </summary>
		CalGray,
		/// <summary>
		/// CIE-based CalRGB.
		/// </summary>
		CalRgb,
		/// <summary>
		/// CIE-based Lab.
		/// </summary>
		Lab,
		/// <summary>
		/// ICC profile based.
		/// </summary>
		IccBased,
		ICCBased = IccBased,
		ICC = IccBased,
		/// <summary>
		/// Indexed (palette) color space.
		/// </summary>
		Indexed,
		/// <summary>
		/// Pattern color space.
		/// </summary>
		Pattern,
		/// <summary>
		/// Separation color space.
		/// </summary>
		Separation,
		/// <summary>
		/// DeviceN color space.
		/// </summary>
		DeviceN
	}
}
