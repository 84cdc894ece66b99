namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents ISSN barcode.
  /// </summary>
  public class PdfIssnBarcode : PdfEanBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfIssnBarcode"/> class.
    /// </summary>
    public PdfIssnBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfIssnBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfIssnBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      separateCheckDigit = false;
      splitData = true;
      // ISSN input is nine digits; GetDataPrefix supplies the three leading digits, so the encoded
      // EAN body reaches twelve before its check digit.
      requiredLength = new int[] { 9 };
      groupEncodeCount = 6;
      groupDisplayCount = 6;
    }

    protected override string GetDataPrefix()
    {
      // This prefix is prepended to the data before encoding; changing its length changes how
      // requiredLength must be set.
      return "977";
    }
  }
}
