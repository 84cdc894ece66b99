/*
 * Configures the PostNet postal symbology on PdfPostalBarcode. Data is digits of length 5, 9 or
 * 11, with the same '*' character at both ends and one check digit taken from the digit sum. The
 * symbol table gives each digit five pattern bytes, and drawing is left to the base class.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents PostNet barcode.
  /// </summary>
  public class PdfPostNetBarcode : PdfPostalBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPostNetBarcode"/> class.
    /// </summary>
    public PdfPostNetBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPostNetBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfPostNetBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      // Calling the base first lets the settings below override whatever it sets.
      base.Initialize();
      startSymbol = stopSymbol = '*';
      enableCheckSum = true;
      allowedSymbols = "0123456789";
      requiredLength = new int[] { 5, 9, 11 };

      SymbolTable['0'] = new PostalBarcodeSymbol('0', 0, new byte[] { 2, 2, 1, 1, 1 });
      SymbolTable['1'] = new PostalBarcodeSymbol('1', 1, new byte[] { 1, 1, 1, 2, 2 });
      SymbolTable['2'] = new PostalBarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 2 });
      SymbolTable['3'] = new PostalBarcodeSymbol('3', 3, new byte[] { 1, 1, 2, 2, 1 });
      SymbolTable['4'] = new PostalBarcodeSymbol('4', 4, new byte[] { 1, 2, 1, 1, 2 });
      SymbolTable['5'] = new PostalBarcodeSymbol('5', 5, new byte[] { 1, 2, 1, 2, 1 });
      SymbolTable['6'] = new PostalBarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
      SymbolTable['7'] = new PostalBarcodeSymbol('7', 7, new byte[] { 2, 1, 1, 1, 2 });
      SymbolTable['8'] = new PostalBarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
      SymbolTable['9'] = new PostalBarcodeSymbol('9', 9, new byte[] { 2, 1, 2, 1, 1 });

      // One '*' entry serves as both the start and the stop symbol.
      SymbolTable['*'] = new PostalBarcodeSymbol('*', 0, new byte[] { 2 });
    }

    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        char[] result = new char[1];
        int charactersSum = 0;
        // Only the plain sum of digit values matters, so reading from the end changes nothing.
        for (int i = data.Length - 1; i >= 0; i--)
        {
          int digitValue = data[i] - '0';
          charactersSum += digitValue;
        }
        // For "12345" the sum is 15 and 15 % 10 = 5, so the check digit is 10 - 5 = 5. A sum that
        // is a multiple of 10 gives '0' rather than 10.
        if (charactersSum % 10 == 0)
        {
          result[0] = '0';
        }
        else
        {
          result[0] = (char)('0' + (10 - charactersSum % 10));
        }
        return result;
      }
      return null;
    }
  }
}
