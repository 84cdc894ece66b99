namespace Mivoza.Pdf.Graphics
{
	public class PdfCode39Barcode : Pdf1DBarcode
	{
	}
}
