namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents KIX barcode.
  /// </summary>
  public class PdfKixBarcode : PdfRm4sccBarcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfKixBarcode"/> class.
    /// </summary>
    public PdfKixBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfKixBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfKixBarcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      base.Initialize();

      // Clearing both symbols drops the start and stop bars that the RM4SCC base draws, since '\0'
      // means no symbol.
      startSymbol = '\0';
      stopSymbol = '\0';
    }

    /// <summary>
    /// Returning null means no check character is appended, unlike the RM4SCC base.
    /// </summary>
    protected internal override char[] GetCheckSumSymbols()
    {
      return null;
    }
  }
}
