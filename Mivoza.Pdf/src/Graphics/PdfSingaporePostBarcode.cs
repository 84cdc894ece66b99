namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Singapore Post barcode.
	/// </summary>
	public class PdfSingaporePostBarcode : PdfRm4sccBarcode
	{
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfSingaporePostBarcode"/> class.
    /// </summary>
    public PdfSingaporePostBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfSingaporePostBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfSingaporePostBarcode(string data)
      : base(data)
    {
    }
  }
}
