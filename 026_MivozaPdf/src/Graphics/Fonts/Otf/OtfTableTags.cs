namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	internal static class OtfTableTags
	{
	}
}
