/*
 * Configures the PLANET postal symbology on PdfPostalBarcode. Data is digits only, 12 or 14 of
 * them, with the same '*' character at both ends and one appended check digit. Each digit maps to
 * five pattern bytes in the symbol table, and the base class draws them.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents PLANET barcode.
  /// </summary>
  public class PdfPlanetBarcode : PdfPostalBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPlanetBarcode"/> class.
    /// </summary>
    public PdfPlanetBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPlanetBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfPlanetBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      // The base settings are applied first so that the assignments below replace them.
      base.Initialize();
      startSymbol = stopSymbol = '*';
      enableCheckSum = true;
      allowedSymbols = "0123456789";
      requiredLength = new int[] { 12, 14 };

      SymbolTable['0'] = new PostalBarcodeSymbol('0', 0, new byte[] { 1, 1, 2, 2, 2 });
      SymbolTable['1'] = new PostalBarcodeSymbol('1', 1, new byte[] { 2, 2, 2, 1, 1 });
      SymbolTable['2'] = new PostalBarcodeSymbol('2', 2, new byte[] { 2, 2, 1, 2, 1 });
      SymbolTable['3'] = new PostalBarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 2 });
      SymbolTable['4'] = new PostalBarcodeSymbol('4', 4, new byte[] { 2, 1, 2, 2, 1 });
      SymbolTable['5'] = new PostalBarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 2 });
      SymbolTable['6'] = new PostalBarcodeSymbol('6', 6, new byte[] { 2, 1, 1, 2, 2 });
      SymbolTable['7'] = new PostalBarcodeSymbol('7', 7, new byte[] { 1, 2, 2, 2, 1 });
      SymbolTable['8'] = new PostalBarcodeSymbol('8', 8, new byte[] { 1, 2, 2, 1, 2 });
      SymbolTable['9'] = new PostalBarcodeSymbol('9', 9, new byte[] { 1, 2, 1, 2, 2 });

      // Start and stop share '*', so this one entry covers both ends. '*' is not in
      // allowedSymbols.
      SymbolTable['*'] = new PostalBarcodeSymbol('*', 0, new byte[] { 2 });
    }

    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        char[] result = new char[1];
        int charactersSum = 0;
        // The digits are simply summed, so the direction of the loop does not affect the result.
        for (int i = data.Length - 1; i >= 0; i--)
        {
          int digitValue = data[i] - '0';
          charactersSum += digitValue;
        }
        // The check digit brings the total up to a multiple of 10. For "123456789012" the sum is
        // 48 and 48 % 10 = 8, giving '2'. A sum already divisible by 10 gives '0'.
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
