/*
 * A Code 128C variant that expects 21 digits, appends a mod-10 digit computed over characters 7 to
 * 20, and prints the 22 digits as "(7) 7 8".
 */
namespace Mivoza.Pdf.Graphics
{
	
    public class PdfFedExGround96Barcode : PdfCode128CBarcode
	{
		
		public PdfFedExGround96Barcode()
		{
			
		}

		
		public PdfFedExGround96Barcode(string data)
			: base(data)
		{
			
		}

		
		protected override void Initialize()
		{
			base.Initialize();
			allowedSymbols = "0123456789";
			requiredLength = new int[1] { 21 };
			showCheckSum = true;
			enableCheckSum = true;
		}

		
		protected override string GetBarcodeText()
		{
			string dataForChecksum = GetDataForChecksum();
			return "(" + dataForChecksum.Substring(0, 7) + ") " + dataForChecksum.Substring(7, 7) + " " + dataForChecksum.Substring(14);
		}

		
		/// <summary>
		/// Weights the 14 digits after the first seven 1, 3, 1, 3, ... from the left and appends
		/// (10 - sum % 10) % 10; e.g. thirteen zeros then '1' sums to 3, giving '7'.
		/// </summary>
		protected internal override string GetDataForChecksum()
		{
			string text = data.Substring(7, 14);
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (i / 2 * 2 == i)
				{
					num += text[i] - 48;
				}
				else
				{
					num2 += 3 * (text[i] - 48);
				}
			}
			int num3 = (num + num2) % 10;
			num3 = (10 - num3) % 10;
			return data + ((char)(num3 + 48)).ToString();
		}

		
		protected override string GetBarcodeSymbols()
		{
			string text = "" + ((startSymbol == '\0' || !showStartStopCharacters) ? "" : new string(startSymbol, 1));
			string text2 = "" + ((stopSymbol == '\0' || !showStartStopCharacters) ? "" : new string(stopSymbol, 1));
			text += new string('\u00F0', 1);
			char[] checkSumSymbols = GetCheckSumSymbols();
			string dataForChecksum = GetDataForChecksum();
			dataForChecksum = text + GetDataToEncode(dataForChecksum) + checkSumSymbols[0] + text2;
			return dataForChecksum;
		}
	}
}
