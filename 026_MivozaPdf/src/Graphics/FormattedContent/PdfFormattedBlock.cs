namespace Mivoza.Pdf.Graphics.FormattedContent
{
	public abstract class PdfFormattedBlock
	{
	}
}
