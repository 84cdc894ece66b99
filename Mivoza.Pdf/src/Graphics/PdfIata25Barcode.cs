/*
 * Sets up a two-of-five digit barcode with a 2:1 wide-to-narrow ratio. Its symbol table gives each
 * digit nine runs of width 1 or 2, plus a start and a stop pattern.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	
    public class PdfIata25Barcode : PdfCode25Barcode
	{
		
		public PdfIata25Barcode()
		{
			
		}

		
		public PdfIata25Barcode(string data)
			: base(data)
		{
			
		}

		
		/// <summary>
		/// Does not call base.Initialize, so this class sets the start and stop keys, allowed
		/// digits, ratio and the twelve table entries itself; each digit entry has exactly two wide
		/// runs among its nine.
		/// </summary>
		protected override void Initialize()
		{
			startSymbol = '\u00FE';
			stopSymbol = '\u00FF';
			allowedSymbols = "0123456789";
			wideToNarrowRatio = 2.0;
			SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[9] { 1, 1, 1, 1, 2, 1, 2, 1, 1 });
			SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[9] { 2, 1, 1, 1, 1, 1, 1, 1, 2 });
			SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[9] { 1, 1, 2, 1, 1, 1, 1, 1, 2 });
			SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[9] { 2, 1, 2, 1, 1, 1, 1, 1, 1 });
			SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[9] { 1, 1, 1, 1, 2, 1, 1, 1, 2 });
			SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[9] { 2, 1, 1, 1, 2, 1, 1, 1, 1 });
			SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[9] { 1, 1, 2, 1, 2, 1, 1, 1, 1 });
			SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[9] { 1, 1, 1, 1, 1, 1, 2, 1, 2 });
			SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[9] { 2, 1, 1, 1, 1, 1, 2, 1, 1 });
			SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[9] { 1, 1, 2, 1, 1, 1, 2, 1, 1 });
			// The start pattern is three narrow runs; the stop pattern opens with one wide run.
			SymbolTable['\u00FE'] = new BarcodeSymbol('\u00FE', 0, new byte[3] { 1, 1, 1 });
			SymbolTable['\u00FF'] = new BarcodeSymbol('\u00FF', 0, new byte[3] { 2, 1, 1 });
		}
	}
}
