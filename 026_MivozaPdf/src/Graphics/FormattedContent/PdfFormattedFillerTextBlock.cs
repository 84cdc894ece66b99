namespace Mivoza.Pdf.Graphics.FormattedContent
{
	public class PdfFormattedFillerTextBlock : PdfFormattedBlock
	{
	}
}
