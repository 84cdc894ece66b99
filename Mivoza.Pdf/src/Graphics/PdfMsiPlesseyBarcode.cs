/*
 * Encodes digit strings as MSI Plessey bars. Initialize sets separate start and stop characters,
 * turns the checksum on and fills the symbol table. GetCheckSumSymbols then produces a modulo-11
 * check that is one or two characters long. The base Pdf1DBarcode uses these settings for
 * validation and drawing.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents MSI Plessey barcode.
  /// </summary>
  public class PdfMsiPlesseyBarcode : Pdf1DBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfMsiPlesseyBarcode"/> class.
    /// </summary>
    public PdfMsiPlesseyBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfMsiPlesseyBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfMsiPlesseyBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      startSymbol = 'þ';
      stopSymbol = 'ÿ';
      enableCheckSum = true;
      allowedSymbols = "0123456789";
      // A gap of zero places each symbol directly after the previous one, with no extra space
      // between characters.
      intercharacterGapSize = 0;

      SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 2, 1, 2, 1, 2, 1, 2 });
      SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 2, 1, 2, 1, 2, 2, 1 });
      SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 2, 2, 1, 1, 2 });
      SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1 });
      SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 2, 2, 1, 1, 2, 1, 2 });
      SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1 });
      SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2 });
      SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 2, 2, 1, 2, 1, 2, 1 });
      SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1, 2, 1, 2 });
      SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1 });

      SymbolTable['þ'] = new BarcodeSymbol('þ', 0, new byte[] { 2, 1 });
      SymbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[] { 1, 2, 1 });
    }

    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        char[] result = new char[1];
        int charactersSum = 0;
        // Weights run 2, 3, 4, 5, 6, 7 from the rightmost digit and then start again at 2. For
        // example, "1234" gives 4*2 + 3*3 + 2*4 + 1*5 = 30, and 30 % 11 = 8, so the check digit is
        // 11 - 8 = 3.
        int multiplier = 2;
        for (int i = data.Length - 1; i >= 0; i--)
        {
          int digitValue = data[i] - '0';
          charactersSum += digitValue * multiplier;
          multiplier++;
          if (multiplier > 7)
          {
            multiplier = 2;
          }
        }
        // A remainder of 0 yields '0' rather than 11, which keeps the result a single digit.
        if (charactersSum % 11 == 0)
        {
          result[0] = '0';
        }
        else if (charactersSum % 11 == 1)
        {
          // A remainder of 1 gives 11 - 1 = 10, which is written as the two digits '1' and '0'.
          result = new char[] { '1', '0' };
        }
        else
        {
          // Other remainders give a single digit from '1' to '9'.
          result[0] = (char)('0' + (11 - charactersSum % 11));
        }
        return result;
      }
      // When enableCheckSum is false, no check characters are produced and null is returned.
      return null;
    }
  }
}
