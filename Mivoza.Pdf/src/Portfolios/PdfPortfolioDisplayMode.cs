namespace Mivoza.Pdf.Portfolios
{
	/// <summary>
	/// Designates how the PDF portfolio should initially be displayed to the user.
	/// </summary>
	public enum PdfPortfolioDisplayMode
	{
		/// <summary>
		/// The PDF portfolio presents its documents using a detail view.
		/// </summary>
		Details = 0,
		/// <summary>
		/// The PDF portfolio presents its documents using a tile view.
		/// </summary>
		Tile = 1,
		/// <summary>
		/// Specifies that the PDF portfolio is initially hidden.
		/// </summary>
		Hidden = 2
	}
}
