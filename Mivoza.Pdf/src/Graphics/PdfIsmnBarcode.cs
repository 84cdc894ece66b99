/*
 * EAN barcode for 9 data digits with prefix "979"; the checksum covers the 12-digit prefixed
 * string, and the text prints as two groups of six.
 */
namespace Mivoza.Pdf.Graphics
{
	
    public class PdfIsmnBarcode : PdfEanBarcode
	{
		
		public PdfIsmnBarcode()
		{
			
		}

		
		public PdfIsmnBarcode(string data)
			: base(data)
		{
			
		}

		
		protected override void Initialize()
		{
			base.Initialize();
			separateCheckDigit = false;
			splitData = true;
			requiredLength = new int[1] { 9 };
			groupEncodeCount = 6;
			groupDisplayCount = 6;
		}

		
		protected override string GetDataPrefix()
		{
			return "979";
		}
	}
}
