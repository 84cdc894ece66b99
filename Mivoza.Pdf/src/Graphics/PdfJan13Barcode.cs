namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents JAN13 barcode.
  /// </summary>
  public class PdfJan13Barcode : PdfEanBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfJan13Barcode"/> class.
    /// </summary>
    public PdfJan13Barcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfJan13Barcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfJan13Barcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      separateCheckDigit = false;
      splitData = true;
      // JAN-13 takes ten digits here because GetDataPrefix supplies two more, giving twelve before
      // the check digit.
      requiredLength = new int[] { 10 };
      groupEncodeCount = 6;
      groupDisplayCount = 6;
    }

    protected override string GetDataPrefix()
    {
      return "49";
    }
  }
}
