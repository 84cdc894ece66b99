namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	public abstract class OtfTable
	{
	}
}
