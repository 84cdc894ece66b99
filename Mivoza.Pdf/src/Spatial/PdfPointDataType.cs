namespace Mivoza.Pdf.Spatial
{
	/// <summary>
	/// Specifies point data type.
	/// </summary>
	public enum PdfPointDataType
	{
		/// <summary>
		/// Specifies point Latitude.
		/// </summary>
		Latitude = 0,
		/// <summary>
		/// Specifies point Longitude.
		/// </summary>
		Longitude = 1,
		/// <summary>
		/// Specifies point Altitude.
		/// </summary>
		Altitude = 2
	}
}
