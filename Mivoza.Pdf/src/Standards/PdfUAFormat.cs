namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Specifies PDF/UA format.
	/// </summary>
	public enum PdfUAFormat
	{
		/// <summary>
		/// PDF/UA-1.
		/// </summary>
		PdfUA1
	}
}
