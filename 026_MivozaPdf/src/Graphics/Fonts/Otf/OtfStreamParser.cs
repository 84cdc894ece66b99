namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	internal class OtfStreamParser
	{
	}
}
