namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	public class OtfCompositeGlyph
	{
	}
}
