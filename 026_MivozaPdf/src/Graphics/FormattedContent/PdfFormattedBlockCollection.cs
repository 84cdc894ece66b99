namespace Mivoza.Pdf.Graphics.FormattedContent
{
	public class PdfFormattedBlockCollection
	{
	}
}
