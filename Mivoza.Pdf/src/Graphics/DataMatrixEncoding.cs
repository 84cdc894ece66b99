namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Data encodation of a DataMatrix barcode.
	/// </summary>
	public enum DataMatrixEncoding
	{
		ASCII,
		Numeric,
		Base256,
		/// <summary>
		/// The encodation is chosen from the data.
		/// </summary>
		AutoDetect
	}
}
