/*
 * Specializes PdfCode128CBarcode for 17-digit SSCC-18 data. GetCheckSumSymbols computes a
 * modulo-10 check digit with alternating weights. GetBarcodeText shows "(00)" before the data and
 * check digit. GetBarcodeSymbols puts optional start and stop characters around a 'ð' modifier,
 * the literal "00", the data and the check digit.
 */
namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents SSCC18 barcode.
  /// </summary>
  public class PdfSscc18Barcode : PdfCode128CBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfSscc18Barcode"/> class.
    /// </summary>
    public PdfSscc18Barcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfSscc18Barcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfSscc18Barcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      allowedSymbols = "0123456789";
      requiredLength = new int[] { 17 };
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
          // The rightmost digit gets weight 3, and weights then alternate with 1. For
          // "00000000000000012" the sum is 2*3 + 1*1 = 7, so the check digit is 10 - 7 = 3.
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
      // The leading "00" is added only for display and encoding and is never weighted into the
      // check digit.
      return "(00)" + data + checkSum;
    }

    protected override string GetBarcodeSymbols()
    {
      string startBar = startSymbol == '\0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
      string stopBar = stopSymbol == '\0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);

      string startCModifier = new string('ð', 1);
      string checkSum = new string(GetCheckSumSymbols()[0], 1);

      return startBar + startCModifier + "00" + data + checkSum + stopBar;
    }
  }
}
