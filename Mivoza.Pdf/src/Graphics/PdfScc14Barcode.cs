/*
 * Specializes PdfCode128CBarcode for 13-digit SCC-14 data and computes a weighted modulo-10 check
 * digit. The text shown is "(01)" plus the data and the check digit. The symbol string is an
 * optional start character, a 'ð' modifier character, the literal "01", the data, the check digit
 * and an optional stop character.
 */
namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents SCC14 barcode.
  /// </summary>
  public class PdfScc14Barcode : PdfCode128CBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfScc14Barcode"/> class.
    /// </summary>
    public PdfScc14Barcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfScc14Barcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfScc14Barcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      allowedSymbols = "0123456789";
      requiredLength = new int[] { 13 };
      showCheckSum = true;
      enableCheckSum = true;
    }

    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        char[] result = new char[1];
        int charactersSum = 0;
        bool oddValue = true;
        for (int i = data.Length - 1; i >= 0; i--)
        {
          // Weights alternate 3, 1, 3 and so on, starting from the rightmost digit.
          // "1234567890123" sums to 109, and 109 % 10 = 9, so the check digit is 1.
          int charValue = oddValue ? 3 : 1;
          charactersSum += (data[i] - '0') * charValue;
          oddValue = !oddValue;
        }

        if (charactersSum % 10 == 0)
          result[0] = '0';
        else
          result[0] = (char)('0' + (10 - charactersSum % 10));

        return result;
      }
      return null;
    }

    protected override string GetBarcodeText()
    {
      string checkSum = string.Empty;
      if (showCheckSum)
      {
        char[] customCharacters = GetCheckSumSymbols();
        if (customCharacters != null)
        {
          checkSum = new string(customCharacters[0], 1);
        }
      }
      // The "01" prefix appears only in the displayed text and the symbol string; it never enters
      // the checksum sum.
      return "(01)" + data + checkSum;
    }

    protected override string GetBarcodeSymbols()
    {
      string startBar = startSymbol == '\0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
      string stopBar = stopSymbol == '\0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);

      string startCModifier = new string('ð', 1);
      string checkSum = new string(GetCheckSumSymbols()[0], 1);

      return startBar + startCModifier + "01" + data + checkSum + stopBar;
    }
  }
}
