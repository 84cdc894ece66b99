namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents UPC-A barcode.
  /// </summary>
  public class PdfUpcaBarcode : PdfEanBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfUpcaBarcode"/> class.
    /// </summary>
    public PdfUpcaBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfUpcaBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfUpcaBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();
      separateCheckDigit = true;
      splitData = true;
      // UPC-A takes eleven digits, and a check digit is computed to make twelve.
      requiredLength = new int[] { 11 };
      groupEncodeCount = 6;
      // Five digits are displayed per group, while six are encoded per group; this mismatch leaves
      // the first and last digits printed on their own.
      groupDisplayCount = 5;
    }


    protected override string GetBarcodeText()
    {
      char[] checkSumValue = null;
      string checkSum = "";
      if (enableCheckSum)
      {
        checkSumValue = GetCheckSumSymbols();
        // This indexes without a null check; it relies on GetCheckSumSymbols returning a value
        // whenever enableCheckSum is true.
        checkSum = checkSum + checkSumValue[0];
      }
      return data + checkSum;
    }

    protected override string GetBarcodeSymbols()
    {
      string startBar = startSymbol == '\0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
      string stopBar = stopSymbol == '\0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
      string text = GetBarcodeText();
      // A leading '0' turns the twelve UPC digits into a thirteen-digit EAN value, which the EAN
      // encoder expects.
      return startBar + GetDataToEncode("0" + text) + stopBar;
    }
  }
}
