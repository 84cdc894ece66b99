namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The standard 14 faces; the value indexes the standard font metric tables.
	/// </summary>
	public enum PdfStandardFontFace
	{
		Helvetica = 0,
		HelveticaBold,
		HelveticaItalic,
		HelveticaBoldItalic,
		TimesRoman,
		TimesRomanBold,
		TimesRomanItalic,
		TimesRomanBoldItalic,
		Courier,
		CourierBold,
		CourierItalic,
		CourierBoldItalic,
		Symbol,
		ZapfDingbats
	}
}
