/*
 * Configures the RM4SCC four-state postal symbology: digits and capital letters framed by '(' and
 * ')'. Each character has four pattern bytes plus a Value whose high and low bytes feed the check
 * calculation. GetCheckSumSymbols sums the two bytes separately over the data and reduces each sum
 * modulo 6. The resulting pair picks one character from checkSymbolTable.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents RM4SCC barcode.
  /// </summary>
  public class PdfRm4sccBarcode : PdfPostalBarcode
  {
    /// <summary>
    /// A six-by-six table. Row r, column c holds the character whose Value has high byte r and low
    /// byte c, so the check character is the symbol whose Value equals the two reduced sums.
    /// </summary>
    private char[][] checkSymbolTable;

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfRm4sccBarcode"/> class.
    /// </summary>
    public PdfRm4sccBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfRm4sccBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfRm4sccBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      // Base settings come first so that the frame characters, alphabet and checksum flag set here
      // take effect.
      base.Initialize();
      startSymbol = '(';
      stopSymbol = ')';
      enableCheckSum = true;
      allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

      checkSymbolTable = new char[6][];
      checkSymbolTable[0] = new char[] { 'Z', 'U', 'V', 'W', 'X', 'Y' };
      checkSymbolTable[1] = new char[] { '5', '0', '1', '2', '3', '4' };
      checkSymbolTable[2] = new char[] { 'B', '6', '7', '8', '9', 'A' };
      checkSymbolTable[3] = new char[] { 'H', 'C', 'D', 'E', 'F', 'G' };
      checkSymbolTable[4] = new char[] { 'N', 'I', 'J', 'K', 'L', 'M' };
      checkSymbolTable[5] = new char[] { 'T', 'O', 'P', 'Q', 'R', 'S' };

      // Each Value packs two numbers. The high byte is 1 to 5 for '0' to 'T' and 0 for 'U' to 'Z';
      // the low byte is 0 to 5. GetCheckSumSymbols reads them separately.
      SymbolTable['0'] = new PostalBarcodeSymbol('0', 0x101, new byte[] { 0, 0, 2, 2 });
      SymbolTable['1'] = new PostalBarcodeSymbol('1', 0x102, new byte[] { 0, 6, 3, 2 });
      SymbolTable['2'] = new PostalBarcodeSymbol('2', 0x103, new byte[] { 0, 6, 2, 3 });
      SymbolTable['3'] = new PostalBarcodeSymbol('3', 0x104, new byte[] { 6, 0, 3, 2 });
      SymbolTable['4'] = new PostalBarcodeSymbol('4', 0x105, new byte[] { 6, 0, 2, 3 });
      SymbolTable['5'] = new PostalBarcodeSymbol('5', 0x100, new byte[] { 6, 6, 3, 3 });
      SymbolTable['6'] = new PostalBarcodeSymbol('6', 0x201, new byte[] { 0, 3, 6, 2 });
      SymbolTable['7'] = new PostalBarcodeSymbol('7', 0x202, new byte[] { 0, 2, 0, 2 });
      SymbolTable['8'] = new PostalBarcodeSymbol('8', 0x203, new byte[] { 0, 2, 6, 3 });
      SymbolTable['9'] = new PostalBarcodeSymbol('9', 0x204, new byte[] { 6, 3, 0, 2 });
      SymbolTable['A'] = new PostalBarcodeSymbol('A', 0x205, new byte[] { 6, 3, 6, 3 });
      SymbolTable['B'] = new PostalBarcodeSymbol('B', 0x200, new byte[] { 6, 2, 0, 3 });
      SymbolTable['C'] = new PostalBarcodeSymbol('C', 0x301, new byte[] { 0, 3, 2, 6 });
      SymbolTable['D'] = new PostalBarcodeSymbol('D', 0x302, new byte[] { 0, 2, 3, 6 });
      SymbolTable['E'] = new PostalBarcodeSymbol('E', 0x303, new byte[] { 0, 2, 2, 0 });
      SymbolTable['F'] = new PostalBarcodeSymbol('F', 0x304, new byte[] { 6, 3, 3, 6 });
      SymbolTable['G'] = new PostalBarcodeSymbol('G', 0x305, new byte[] { 6, 3, 2, 0 });
      SymbolTable['H'] = new PostalBarcodeSymbol('H', 0x300, new byte[] { 6, 2, 3, 0 });
      SymbolTable['I'] = new PostalBarcodeSymbol('I', 0x401, new byte[] { 3, 0, 6, 2 });
      SymbolTable['J'] = new PostalBarcodeSymbol('J', 0x402, new byte[] { 3, 6, 0, 2 });
      SymbolTable['K'] = new PostalBarcodeSymbol('K', 0x403, new byte[] { 3, 6, 6, 3 });
      SymbolTable['L'] = new PostalBarcodeSymbol('L', 0x404, new byte[] { 2, 0, 0, 2 });
      SymbolTable['M'] = new PostalBarcodeSymbol('M', 0x405, new byte[] { 2, 0, 6, 3 });
      SymbolTable['N'] = new PostalBarcodeSymbol('N', 0x400, new byte[] { 2, 6, 0, 3 });
      SymbolTable['O'] = new PostalBarcodeSymbol('O', 0x501, new byte[] { 3, 0, 2, 6 });
      SymbolTable['P'] = new PostalBarcodeSymbol('P', 0x502, new byte[] { 3, 6, 3, 6 });
      SymbolTable['Q'] = new PostalBarcodeSymbol('Q', 0x503, new byte[] { 3, 6, 2, 0 });
      SymbolTable['R'] = new PostalBarcodeSymbol('R', 0x504, new byte[] { 2, 0, 3, 6 });
      SymbolTable['S'] = new PostalBarcodeSymbol('S', 0x505, new byte[] { 2, 0, 2, 0 });
      SymbolTable['T'] = new PostalBarcodeSymbol('T', 0x500, new byte[] { 2, 6, 3, 0 });
      SymbolTable['U'] = new PostalBarcodeSymbol('U', 0x1, new byte[] { 3, 3, 6, 6 });
      SymbolTable['V'] = new PostalBarcodeSymbol('V', 0x2, new byte[] { 3, 2, 0, 6 });
      SymbolTable['W'] = new PostalBarcodeSymbol('W', 0x3, new byte[] { 3, 2, 6, 0 });
      SymbolTable['X'] = new PostalBarcodeSymbol('X', 0x4, new byte[] { 2, 3, 0, 6 });
      SymbolTable['Y'] = new PostalBarcodeSymbol('Y', 0x5, new byte[] { 2, 3, 6, 0 });
      SymbolTable['Z'] = new PostalBarcodeSymbol('Z', 0x0, new byte[] { 2, 2, 0, 0 });

      // The frame characters carry Value 0 and a single pattern byte each, and neither is in
      // allowedSymbols.
      SymbolTable['('] = new PostalBarcodeSymbol('(', 0x0, new byte[] { 3 });
      SymbolTable[')'] = new PostalBarcodeSymbol(')', 0x0, new byte[] { 2 });
    }

    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        char[] result = new char[1];
        int totalCategorySum = 0;
        int lastCategorySum = 0;

        // The loop covers data only, so the '(' and ')' frame characters never add to either sum.
        for (int i = 0; i < data.Length; i++)
        {
          // The cast assumes every data character maps to a PostalBarcodeSymbol; a character not in
          // the table throws KeyNotFoundException.
          PostalBarcodeSymbol bc = (PostalBarcodeSymbol)SymbolTable[data[i]];

          // Shifting right by 8 takes the high byte, and masking with 0xFF takes the low byte. For
          // data "A1", 'A' (0x205) and '1' (0x102) give sums of 3 and 7.
          totalCategorySum += bc.Value >> 8;
          lastCategorySum += bc.Value & 0xFF;
        }

        // Modulo 6 keeps both indexes inside the six-by-six table. In the example, 3 % 6 = 3 and 7
        // % 6 = 1 select checkSymbolTable[3][1], which is 'C'.
        totalCategorySum %= 6;
        lastCategorySum %= 6;

        result[0] = checkSymbolTable[totalCategorySum][lastCategorySum];
        return result;
      }
      // With enableCheckSum false, null means no check character is added.
      return null;
    }
  }
}
