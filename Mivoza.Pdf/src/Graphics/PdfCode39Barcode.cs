/*
 * Encodes data as a Code 39 barcode. Initialize fills the symbol table with each character's check
 * value and nine run widths. GetCheckSumSymbols supplies the optional modulo 43 character.
 * RenderSymbol draws one character's bars from left to right and returns how far it advanced.
 * GetSymbolWidth gives 0 for a character that is not in the table.
 */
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
			// The 43 characters whose values, 0 to 42, the check sum runs over.
			allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
			wideToNarrowRatio = 3;

			// 1 is a narrow element and 3 a wide one; the drawn width of a wide element comes
			// from wideToNarrowRatio. The values are those of the modulo 43 check.
			SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
			SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
			SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
			SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
			SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
			SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
			SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
			SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
			SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
			SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
			SymbolTable['A'] = new BarcodeSymbol('A', 10, new byte[] { 3, 1, 1, 1, 1, 3, 1, 1, 3 });
			SymbolTable['B'] = new BarcodeSymbol('B', 11, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
			SymbolTable['C'] = new BarcodeSymbol('C', 12, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
			SymbolTable['D'] = new BarcodeSymbol('D', 13, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
			SymbolTable['E'] = new BarcodeSymbol('E', 14, new byte[] { 3, 1, 1, 1, 3, 3, 1, 1, 1 });
			SymbolTable['F'] = new BarcodeSymbol('F', 15, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
			SymbolTable['G'] = new BarcodeSymbol('G', 16, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
			SymbolTable['H'] = new BarcodeSymbol('H', 17, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
			SymbolTable['I'] = new BarcodeSymbol('I', 18, new byte[] { 1, 1, 3, 1, 1, 3, 3, 1, 1 });
			SymbolTable['J'] = new BarcodeSymbol('J', 19, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
			SymbolTable['K'] = new BarcodeSymbol('K', 20, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
			SymbolTable['L'] = new BarcodeSymbol('L', 21, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
			SymbolTable['M'] = new BarcodeSymbol('M', 22, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
			SymbolTable['N'] = new BarcodeSymbol('N', 23, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
			SymbolTable['O'] = new BarcodeSymbol('O', 24, new byte[] { 3, 1, 1, 1, 3, 1, 1, 3, 1 });
			SymbolTable['P'] = new BarcodeSymbol('P', 25, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
			SymbolTable['Q'] = new BarcodeSymbol('Q', 26, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
			SymbolTable['R'] = new BarcodeSymbol('R', 27, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
			SymbolTable['S'] = new BarcodeSymbol('S', 28, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
			SymbolTable['T'] = new BarcodeSymbol('T', 29, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
			SymbolTable['U'] = new BarcodeSymbol('U', 30, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
			SymbolTable['V'] = new BarcodeSymbol('V', 31, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
			SymbolTable['W'] = new BarcodeSymbol('W', 32, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
			SymbolTable['X'] = new BarcodeSymbol('X', 33, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
			SymbolTable['Y'] = new BarcodeSymbol('Y', 34, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
			SymbolTable['Z'] = new BarcodeSymbol('Z', 35, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
			SymbolTable['-'] = new BarcodeSymbol('-', 36, new byte[] { 1, 3, 1, 1, 1, 1, 3, 1, 3 });
			SymbolTable['.'] = new BarcodeSymbol('.', 37, new byte[] { 3, 3, 1, 1, 1, 1, 3, 1, 1 });
			SymbolTable[' '] = new BarcodeSymbol(' ', 38, new byte[] { 1, 3, 3, 1, 1, 1, 3, 1, 1 });
			SymbolTable['$'] = new BarcodeSymbol('$', 39, new byte[] { 1, 3, 1, 3, 1, 3, 1, 1, 1 });
			SymbolTable['/'] = new BarcodeSymbol('/', 40, new byte[] { 1, 3, 1, 3, 1, 1, 1, 3, 1 });
			SymbolTable['+'] = new BarcodeSymbol('+', 41, new byte[] { 1, 3, 1, 1, 1, 3, 1, 3, 1 });
			SymbolTable['%'] = new BarcodeSymbol('%', 42, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1 });
			// '*' carries value 0 like '0'; it is the start and stop character and not one of the
			// 43 data symbols.
			SymbolTable['*'] = new BarcodeSymbol('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
		}

		protected internal override char[] GetCheckSumSymbols()
		{
			if (!enableCheckSum)
			{
				return null;
			}
			// Sums the values of the string from GetDataToEncode and maps the sum modulo 43 back
			// to a symbol: "AB" gives 10 + 11 = 21, which is 'L'.
			string encoded = GetDataToEncode(data);
			int sum = 0;
			for (int i = 0; i < encoded.Length; i++)
			{
				sum += SymbolTable[encoded[i]].Value;
			}
			return new char[] { GetSymbolByValue(sum % 43) };
		}

		internal override double GetSymbolWidth(char symbol)
		{
			BarcodeSymbol component;
			// An unknown character has width 0; a known one's width comes from its run widths and
			// the ratio.
			return SymbolTable.TryGetValue(symbol, out component) ? component.GetWidth(wideToNarrowRatio) : 0;
		}

		internal override double RenderSymbol(char symbol, double x, double y, double height, double narrowWidth)
		{
			BarcodeSymbol component = SymbolTable[symbol];
			double startPosition = x;
			// left is added while drawing and taken off again in the returned value, so it shifts
			// the bars without changing the advance.
			x += left;
			for (int i = 0; i < component.RunWidths.Length; i++)
			{
				// Any run above 1 counts as wide. With ratio 3 and narrowWidth 0.5, a symbol with
				// three wide and six narrow runs advances 3 × 1.5 + 6 × 0.5 = 7.5.
				double width = component.RunWidths[i] > 1 ? narrowWidth * wideToNarrowRatio : narrowWidth;
				// Even indexes are bars, odd ones spaces.
				if (i % 2 == 0)
				{
					// Each bar is narrowed by barWidthReduction and shifted by half of it, so it
					// stays centred in its slot while spaces and the advance keep full width.
					Painter.FillBar(x + barWidthReduction / 2, y, width - barWidthReduction, height, barColor);
				}
				x += width;
			}
			// The advance is the sum of all nine run widths, independent of x and left.
			return x - left - startPosition;
		}
	}
}
