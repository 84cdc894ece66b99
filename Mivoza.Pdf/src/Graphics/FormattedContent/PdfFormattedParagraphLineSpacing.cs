namespace Mivoza.Pdf.Graphics.FormattedContent
{
	/// <summary>
	/// How the distance between the lines of a paragraph is computed.
	/// </summary>
	public enum PdfFormattedParagraphLineSpacing
	{
		/// <summary>
		/// The line height of the font.
		/// </summary>
		Single,
		/// <summary>
		/// LineSpacing times the line height.
		/// </summary>
		Multiple,
		/// <summary>
		/// Exactly LineSpacing points.
		/// </summary>
		Exact,
		/// <summary>
		/// The line height of the font, as Single.
		/// </summary>
		AtLeast = Single,
		/// <summary>
		/// LineSpacing times the line height, as Multiple.
		/// </summary>
		Custom = Multiple
	}
}
