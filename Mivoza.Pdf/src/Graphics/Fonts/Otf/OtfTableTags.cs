namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Tags of font tables, the four characters packed big-endian.
	/// </summary>
	internal enum OtfTableTags
	{
		glyf = 0x676C7966,
		kern = 0x6B65726E,
		loca = 0x6C6F6361,
		name = 0x6E616D65
	}
}
