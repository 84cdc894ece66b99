namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	public class OtfOS2Table : OtfTable
	{
	}
}
