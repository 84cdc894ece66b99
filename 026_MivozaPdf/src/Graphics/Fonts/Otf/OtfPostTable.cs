namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	public class OtfPostTable : OtfTable
	{
	}
}
