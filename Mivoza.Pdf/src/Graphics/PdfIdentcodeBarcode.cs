/*
 * Interleaved two-of-five barcode for 11 digits, with its own mod-10 check digit and text grouped
 * as "NN.NNN NNN.NNN N".
 */
namespace Mivoza.Pdf.Graphics
{
	
    public class PdfIdentcodeBarcode : PdfCode25InterleavedBarcode
	{
		
		public PdfIdentcodeBarcode()
		{
			
		}

		
		public PdfIdentcodeBarcode(string data)
			: base(data)
		{
			
		}

		
		protected override void Initialize()
		{
			base.Initialize();
			requiredLength = new int[1] { 11 };
			showCheckSum = true;
		}

		
		/// <summary>
		/// Weights digits 4, 9, 4, 9, ... from the left and returns (10 - sum % 10) % 10; e.g.
		/// "10000000000" sums to 4, giving '6'.
		/// </summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			char[] array = new char[1];
			int num = 0;
			int[] array2 = new int[2] { 4, 9 };
			for (int i = 0; i < data.Length; i++)
			{
				num += (data[i] - 48) * array2[i % 2];
			}
			num %= 10;
			num = (10 - num) % 10;
			array[0] = (char)(48 + num);
			return array;
		}

		
		/// <summary>
		/// Expects at least twelve characters of base text.
		/// </summary>
		protected override string GetBarcodeText()
		{
			string text = base.GetBarcodeText();
			return text.Substring(0, 2) + "." + text.Substring(2, 3) + " " + text.Substring(5, 3) + "." + text.Substring(8, 3) + " " + text.Substring(11, 1);
		}
	}
}
