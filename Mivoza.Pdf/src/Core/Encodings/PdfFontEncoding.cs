namespace Mivoza.Pdf.Core.Encodings
{
	/// <summary>
	/// Encoding of a font program's character map.
	/// </summary>
	public enum PdfFontEncoding
	{
		None,
		StandardEncoding,
		ExpertEncoding,
		CustomEncoding,
		SymbolicTrueType,
		Unicode,
		MacRoman,
		MicrosoftSymbol,
		ShiftJis,
		GB2312,
		Big5,
		Wansung,
		Johab
	}
}
