using Mivoza.Pdf.NetStandard;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents Pharmacode barcode.
  /// </summary>
  public class PdfPharmacodeBarcode : Pdf1DBarcode
  {
    /// <summary>
    /// This field hides any inherited member of the same name; RenderSymbol reads this one.
    /// </summary>
    protected double wideToNarrowRatio;

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPharmacodeBarcode"/> class.
    /// </summary>
    public PdfPharmacodeBarcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPharmacodeBarcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfPharmacodeBarcode(string data)
      : base(data)
    {
    }

    /// <summary>
    /// Gets or sets the wide bar to narrow bar ratio.
    /// </summary>
    /// <value>A value specifying the wide bar to narrow bar ratio.</value>
    public double WideToNarrowRatio
    {
      get
      {
        return this.wideToNarrowRatio;
      }
      set
      {
        this.wideToNarrowRatio = value;
      }
    }

    /// <summary>
    /// Gets or sets the intercharacter space size.
    /// </summary>
    /// <value>A value specifying the intercharacter space size in points (1/72 of an inch).</value>
    public double IntercharacterSpaceSize
    {
      get
      {
        return this.intercharacterGapSize;
      }
      set
      {
        this.intercharacterGapSize = value;
      }
    }

    protected override void Initialize()
    {
      startSymbol = '\0';
      stopSymbol = '\0';
      // xDimension, the ratio and the gap are in points; the narrow bar defaults to 1.44 and the
      // wide bar to three times that.
      this.xDimension = 1.44f;
      this.wideToNarrowRatio = 3.0;
      this.intercharacterGapSize = 2.8f;
      allowedSymbols = "0123456789";

      // Only the first pattern byte is checked in RenderSymbol: any value above 1 draws a wide
      // bar and 1 draws a narrow bar.
      SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 3 });
      SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1 });
    }

    internal override double RenderSymbol(char symbol, double startingPosition, double drawingPosition, double ultimateValue, double currentValue)
    {
      BarcodeSymbol source = SymbolTable[symbol];
      double originalLocation = startingPosition;
      // Drawing uses the left offset, but the returned width subtracts both left and the original
      // position, so it holds only the bar's own advance.
      startingPosition += left;
      if (source.RunWidths[0] > 1)
      {
        // barWidthReduction is split evenly on both sides, so the bar stays centred within its
        // slot.
        Painter.FillBar(startingPosition + barWidthReduction / 2, drawingPosition, currentValue * wideToNarrowRatio - barWidthReduction, ultimateValue, barColor);
        startingPosition += currentValue * wideToNarrowRatio;
      }
      else
      {
        Painter.FillBar(startingPosition + barWidthReduction / 2, drawingPosition, currentValue - barWidthReduction, ultimateValue, barColor);
        startingPosition += currentValue;
      }
      return startingPosition - left - originalLocation;
    }

    protected override string GetDataToEncode(string originalData)
    {
      StringBuilder encodedCharacters = new StringBuilder();
      // int.Parse throws on non-numeric input; ValidateData passes first for normal use.
      int number = int.Parse(originalData);
      // The digits of the number form a bijective binary with digits 1 and 2 ('0' is wide and
      // means 2). Example: 3 gives (3-1)/2 = 1 then (1-1)/2 = 0, so "11", two narrow bars.
      while (number != 0)
      {
        if (number % 2 == 0)
        {
          encodedCharacters.Insert(0, "0");
          number = (number - 2) / 2;
        }
        else
        {
          encodedCharacters.Insert(0, "1");
          number = (number - 1) / 2;
        }
      }
      return encodedCharacters.ToString();
    }

    protected internal override bool ValidateData(string rawData)
    {
      bool flag = base.ValidateData(rawData);
      if (flag)
      {
        int number = int.Parse(rawData);
        // 3 is the smallest value with two bars, and 131070 is the largest value that fits in 16
        // bars (all wide); values outside this range are rejected.
        flag = number >= 3 && number <= 131070;
      }
      return flag;
    }
  }
}
