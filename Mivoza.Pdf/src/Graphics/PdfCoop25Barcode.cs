using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{

    /// <summary>
    /// Represents Coop 25 barcode.
    /// </summary>
    public class PdfCoop25Barcode : PdfCode25Barcode
    {

        /// <summary>
        /// Initializes a new instance of the PdfCoop25Barcode class.
        /// </summary>
        public PdfCoop25Barcode()
        { }

        /// <summary>
        /// Initializes a new instance of the PdfCoop25Barcode class with the specified data
        /// to encode.
        /// </summary>
        /// <param name="data">
        /// Data to encode as a barcode.
        /// </param>
        public PdfCoop25Barcode(string data) : base(data)
        { }

        /// <summary>
        /// Coop 2 of 5 accepts digits only, and its start and stop use private marker characters
        /// that can never occur in the data.
        /// </summary>
        protected override void Initialize()
        {
            // Coop 25 barcode allowed symbols.
            startSymbol = '\xFE';
            // '\xFE' and '\xFF' are table keys, so they must stay outside the allowed digits.
            stopSymbol = '\xFF';

            allowedSymbols = "0123456789";

            // Coop 25 barcode wide to narrow ratio.
            wideToNarrowRatio = 2;

            // Each digit has five element widths, two of them wide and three narrow; with a ratio
            // of 2, a wide element is twice a narrow one.
            SymbolTable['0'] = new BarcodeSymbol('0', 00, new byte[] { 2, 2, 1, 1, 1 });
            SymbolTable['1'] = new BarcodeSymbol('1', 01, new byte[] { 1, 1, 1, 2, 2 });
            SymbolTable['2'] = new BarcodeSymbol('2', 02, new byte[] { 1, 1, 2, 1, 2 });
            SymbolTable['3'] = new BarcodeSymbol('3', 03, new byte[] { 1, 1, 2, 2, 1 });
            SymbolTable['4'] = new BarcodeSymbol('4', 04, new byte[] { 1, 2, 1, 1, 2 });
            SymbolTable['5'] = new BarcodeSymbol('5', 05, new byte[] { 1, 2, 1, 2, 1 });
            SymbolTable['6'] = new BarcodeSymbol('6', 06, new byte[] { 1, 2, 2, 1, 1 });
            SymbolTable['7'] = new BarcodeSymbol('7', 07, new byte[] { 2, 1, 1, 1, 2 });
            SymbolTable['8'] = new BarcodeSymbol('8', 08, new byte[] { 2, 1, 1, 2, 1 });
            SymbolTable['9'] = new BarcodeSymbol('9', 09, new byte[] { 2, 1, 2, 1, 1 });
            // Start and stop patterns have only three elements and value 0, so they add nothing to
            // any check value computed from these values.
            SymbolTable['\xFE'] = new BarcodeSymbol('\xFE', 00, new byte[] { 2, 1, 2 });
            SymbolTable['\xFF'] = new BarcodeSymbol('\xFF', 00, new byte[] { 1, 2, 2 });
        }
    }
}
