namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents Leitcode barcode.
  /// </summary>
  public class PdfLeitcodeBarcode : PdfCode25InterleavedBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfLeitcodeBarcode"/> class.
    /// </summary>
    public PdfLeitcodeBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfLeitcodeBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfLeitcodeBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      requiredLength = new int[] { 13 };
      showCheckSum = true;
    }

    /// <summary>
    /// Weights alternate 4 and 9 from the left. Example: "12" gives 1*4 + 2*9 = 22, 22 % 10 = 2,
    /// (10 - 2) % 10 = 8, so the check digit is '8'.
    /// </summary>
    protected internal override char[] GetCheckSumSymbols()
    {
      char[] result = new char[1];
      int charactersSum = 0;
      int[] multipliers = new int[] { 4, 9 };
      for (int i = 0; i < data.Length; i++)
      {
        charactersSum += (data[i] - '0') * multipliers[i % 2];
      }
      charactersSum %= 10;
      // The outer % 10 maps a zero remainder to '0' instead of producing 10.
      charactersSum = (10 - charactersSum) % 10;
      result[0] = (char)('0' + charactersSum);
      return result;
    }

    protected override string GetBarcodeText()
    {
      string result = base.GetBarcodeText();
      // This expects at least fourteen characters, the thirteen required digits plus the shown
      // check digit; a shorter text throws ArgumentOutOfRangeException.
      result = result.Substring(0, 5) + "." + result.Substring(5, 3) + " " + result.Substring(8, 3) + "." +
               result.Substring(11, 2) + " " + result.Substring(13, 1);
      return result;
    }
  }
}
