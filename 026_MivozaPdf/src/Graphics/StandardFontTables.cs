namespace Mivoza.Pdf.Graphics
{
	internal static class StandardFontTables
	{
	}
}
