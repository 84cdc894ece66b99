/*
 * Specializes Code 39 for six-digit PZN data with a modulo-11 check symbol. The check is computed
 * from the table values of the encoded data. A '-' is inserted as the second character of the
 * encoded symbol string. The readable text is "PZN-", then the data, then the check character when
 * there is one.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents PZN barcode.
  /// </summary>
  public class PdfPznBarcode : PdfCode39Barcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPznBarcode"/> class.
    /// </summary>
    public PdfPznBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPznBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfPznBarcode(string data)
    {
      Data = data;
    }

    protected override void Initialize()
    {
      base.Initialize();
      allowedSymbols = "0123456789";
      requiredLength = new int[] { 6 };
      showCheckSum = true;
    }

    protected internal override char[] GetCheckSumSymbols()
    {
      // Weights start at 2 and rise by one per encoded character, so six characters use weights 2
      // through 7. Each weight multiplies the symbol's table Value, not its character code.
      int totalCharCategory = 0, count = 2;
      string dataToEncode = GetDataToEncode(data);
      for (int i = 0; i < dataToEncode.Length; i++)
      {
        BarcodeSymbol barcodeValue = SymbolTable[dataToEncode[i]];
        totalCharCategory += barcodeValue.Value * count;
        count++;
      }
      totalCharCategory = totalCharCategory % 11;
      // A remainder of 10 has no check character and yields null. So does a value that
      // GetSymbolByValue cannot map, which it returns as '\0'.
      if (totalCharCategory != 10)
      {
        char checkSymbol = GetSymbolByValue(totalCharCategory);
        if (checkSymbol != '\0')
          return new char[] { checkSymbol };
      }
      return null;
    }

    protected override string GetBarcodeSymbols()
    {
      return base.GetBarcodeSymbols().Insert(1, "-");
    }

    protected override string GetBarcodeText()
    {
      char checkSum = '\0';
      if (showCheckSum)
      {
        char[] checkSumSymbols = GetCheckSumSymbols();
        if (checkSumSymbols != null)
          checkSum = checkSumSymbols[0];
      }
      string result = "PZN-" + data;
      if (checkSum != '\0')
        result += checkSum.ToString();
      return result;
    }
  }
}
