/*
 * Configures the Matrix 2 of 5 symbology on top of PdfCode25Barcode. It fills in the digit symbol
 * table and a start/stop pattern shared by both ends, and leaves drawing, validation and checksum
 * handling to the inherited code.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents Matrix 2 of 5 barcode.
  /// </summary>
  public class PdfMatrix25Barcode : PdfCode25Barcode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfMatrix25Barcode"/> class.
    /// </summary>
    public PdfMatrix25Barcode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfMatrix25Barcode"/> class.
    /// </summary>
    /// <param name="data">Data string.</param>
    public PdfMatrix25Barcode(string data)
      : base(data)
    {
    }

    protected override void Initialize()
    {
      // Start and stop use the same character, so a single table entry serves both ends. That
      // character is outside allowedSymbols, so user data cannot contain it.
      startSymbol = stopSymbol = (char)255;
      allowedSymbols = "0123456789";
      wideToNarrowRatio = 2.0;

      SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 2, 2, 1 });
      SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 2 });
      SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 1, 2 });
      SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 1 });
      SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 2, 1, 2 });
      SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 1 });
      SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
      SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 2, 2 });
      SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
      SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 2, 1, 2, 1 });

      // This entry must sit beside the digits because startSymbol and stopSymbol both name this
      // character.
      SymbolTable[(char)255] = new BarcodeSymbol((char)255, 0, new byte[] { 2, 1, 1, 1, 1 });
    }
  }
}
