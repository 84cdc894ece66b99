using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// 
    /// Contains a concrete impelemtation of USPS FIM barcode. 
    /// Postal Service™ Publication 25, A Guide to Business Mail Preparation.
    /// </summary>
    public class PdfUspsFimBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsFimBarcode"/> class.
        /// </summary>
        public PdfUspsFimBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsFimBarcode"/> class with specific data.
        /// Data length must be one character length. 
        /// </summary>
        /// <param name="data">Data to be encoded.</param>
        public PdfUspsFimBarcode(string data) : base(data)
        {
        }

        /// <summary>
        /// Initialize default symbols used in this type of barcodes.
        /// </summary>
        protected override void Initialize()
        {
            startSymbol = '\0';
            stopSymbol = '\0';
            enableCheckSum = false;
            showCheckSum = false;
            allowedSymbols = "ABCD";
            intercharacterGapSize = 0d;
            requiredLength = new int[] { 1 };
            barcodeTextPosition = PdfBarcodeTextPosition.None;

            // FIM patterns have no start or stop character and no gaps between characters, so each
            // letter is a complete mark by itself.
            SymbolTable['A'] = new BarcodeSymbol('A', 0, new byte[] { 1, 1, 1, 5, 1, 5, 1, 1, 1 });
            SymbolTable['B'] = new BarcodeSymbol('B', 1, new byte[] { 1, 3, 1, 1, 1, 3, 1, 1, 1, 3, 1 });
            SymbolTable['C'] = new BarcodeSymbol('C', 2, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1, 1, 1 });
            // Each letter's index (0 to 3) identifies the value; only one letter is drawn because
            // requiredLength is 1.
            SymbolTable['D'] = new BarcodeSymbol('D', 3, new byte[] { 1, 1, 1, 1, 1, 3, 1, 3, 1, 1, 1, 1, 1 });
        }
    }
}
