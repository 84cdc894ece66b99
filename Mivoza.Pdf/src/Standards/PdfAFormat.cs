namespace Mivoza.Pdf.Standards
{
	/// <summary>
	/// Specifies PDF/A format.
	/// </summary>
	public enum PdfAFormat
	{
		/// <summary>
		/// PDF/A-1b.
		/// </summary>
		PdfA1b,
		/// <summary>
		/// PDF/A-2a.
		/// </summary>
		PdfA2a,
		/// <summary>
		/// PDF/A-2b.
		/// </summary>
		PdfA2b,
		/// <summary>
		/// PDF/A-2u.
		/// </summary>
		PdfA2u,
		/// <summary>
		/// PDF/A-3a.
		/// </summary>
		PdfA3a,
		/// <summary>
		/// PDF/A-3b.
		/// </summary>
		PdfA3b,
		/// <summary>
		/// PDF/A-3u.
		/// </summary>
		PdfA3u
	}
}
