namespace Mivoza.Pdf.Graphics
{
	public class PdfType0Font : PdfFont
	{
	}
}
