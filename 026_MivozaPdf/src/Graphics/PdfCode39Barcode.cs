using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Code 39 barcode: 43 symbols of nine elements (five bars, four spaces), three of them wide,
	/// between '*' start and stop characters, with an optional modulo 43 check character.
	/// </summary>
	public class PdfCode39Barcode : Pdf1DBarcode
	{
		/// <summary>
		/// How many narrow widths a wide element takes.
		/// </summary>
		protected double wideToNarrowRatio;

		/// <summary>
		/// Initializes a new Code 39 barcode.
		/// </summary>
		public PdfCode39Barcode()
		{
		}

		/// <summary>
		/// Initializes a new Code 39 barcode with the data to encode.
		/// </summary>
		public PdfCode39Barcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			startSymbol = '*';
			stopSymbol = '*';
			allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
			wideToNarrowRatio = 3;

			// 1 is a narrow element and 3 a wide one; the drawn width of a wide element comes
			// from wideToNarrowRatio. The values are those of the modulo 43 check.
			valuesHeader['0'] = new DiskAttribute('0', 0, new byte[] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
			valuesHeader['1'] = new DiskAttribute('1', 1, new byte[] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
			valuesHeader['2'] = new DiskAttribute('2', 2, new byte[] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
			valuesHeader['3'] = new DiskAttribute('3', 3, new byte[] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
			valuesHeader['4'] = new DiskAttribute('4', 4, new byte[] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
			valuesHeader['5'] = new DiskAttribute('5', 5, new byte[] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
			valuesHeader['6'] = new DiskAttribute('6', 6, new byte[] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
			valuesHeader['7'] = new DiskAttribute('7', 7, new byte[] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
			valuesHeader['8'] = new DiskAttribute('8', 8, new byte[] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
			valuesHeader['9'] = new DiskAttribute('9', 9, new byte[] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
			valuesHeader['A'] = new DiskAttribute('A', 10, new byte[] { 3, 1, 1, 1, 1, 3, 1, 1, 3 });
			valuesHeader['B'] = new DiskAttribute('B', 11, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
			valuesHeader['C'] = new DiskAttribute('C', 12, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
			valuesHeader['D'] = new DiskAttribute('D', 13, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
			valuesHeader['E'] = new DiskAttribute('E', 14, new byte[] { 3, 1, 1, 1, 3, 3, 1, 1, 1 });
			valuesHeader['F'] = new DiskAttribute('F', 15, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
			valuesHeader['G'] = new DiskAttribute('G', 16, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
			valuesHeader['H'] = new DiskAttribute('H', 17, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
			valuesHeader['I'] = new DiskAttribute('I', 18, new byte[] { 1, 1, 3, 1, 1, 3, 3, 1, 1 });
			valuesHeader['J'] = new DiskAttribute('J', 19, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
			valuesHeader['K'] = new DiskAttribute('K', 20, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
			valuesHeader['L'] = new DiskAttribute('L', 21, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
			valuesHeader['M'] = new DiskAttribute('M', 22, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
			valuesHeader['N'] = new DiskAttribute('N', 23, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
			valuesHeader['O'] = new DiskAttribute('O', 24, new byte[] { 3, 1, 1, 1, 3, 1, 1, 3, 1 });
			valuesHeader['P'] = new DiskAttribute('P', 25, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
			valuesHeader['Q'] = new DiskAttribute('Q', 26, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
			valuesHeader['R'] = new DiskAttribute('R', 27, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
			valuesHeader['S'] = new DiskAttribute('S', 28, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
			valuesHeader['T'] = new DiskAttribute('T', 29, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
			valuesHeader['U'] = new DiskAttribute('U', 30, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
			valuesHeader['V'] = new DiskAttribute('V', 31, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
			valuesHeader['W'] = new DiskAttribute('W', 32, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
			valuesHeader['X'] = new DiskAttribute('X', 33, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
			valuesHeader['Y'] = new DiskAttribute('Y', 34, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
			valuesHeader['Z'] = new DiskAttribute('Z', 35, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
			valuesHeader['-'] = new DiskAttribute('-', 36, new byte[] { 1, 3, 1, 1, 1, 1, 3, 1, 3 });
			valuesHeader['.'] = new DiskAttribute('.', 37, new byte[] { 3, 3, 1, 1, 1, 1, 3, 1, 1 });
			valuesHeader[' '] = new DiskAttribute(' ', 38, new byte[] { 1, 3, 3, 1, 1, 1, 3, 1, 1 });
			valuesHeader['$'] = new DiskAttribute('$', 39, new byte[] { 1, 3, 1, 3, 1, 3, 1, 1, 1 });
			valuesHeader['/'] = new DiskAttribute('/', 40, new byte[] { 1, 3, 1, 3, 1, 1, 1, 3, 1 });
			valuesHeader['+'] = new DiskAttribute('+', 41, new byte[] { 1, 3, 1, 1, 1, 3, 1, 3, 1 });
			valuesHeader['%'] = new DiskAttribute('%', 42, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1 });
			valuesHeader['*'] = new DiskAttribute('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
		}

		protected internal override char[] GetCheckSumSymbols()
		{
			if (!enableCheckSum)
			{
				return null;
			}
			string encoded = GetDataToEncode(data);
			int sum = 0;
			for (int i = 0; i < encoded.Length; i++)
			{
				sum += valuesHeader[encoded[i]].CloneBuilder;
			}
			return new char[] { GetSymbolByValue(sum % 43) };
		}

		internal override double EnableDevice(char symbol)
		{
			DiskAttribute component;
			return valuesHeader.TryGetValue(symbol, out component) ? component.CloseBitmap(wideToNarrowRatio) : 0;
		}

		internal override double InsertComponent(char symbol, double x, double y, double height, double narrowWidth)
		{
			DiskAttribute component = valuesHeader[symbol];
			double startPosition = x;
			x += left;
			for (int i = 0; i < component.BatchBuildClient.Length; i++)
			{
				double width = component.BatchBuildClient[i] > 1 ? narrowWidth * wideToNarrowRatio : narrowWidth;
				// Even indexes are bars, odd ones spaces.
				if (i % 2 == 0)
				{
					keywordsCache.CloseBitmap(x + barWidthReduction / 2, y, width - barWidthReduction, height, barColor);
				}
				x += width;
			}
			return x - left - startPosition;
		}
	}
}
