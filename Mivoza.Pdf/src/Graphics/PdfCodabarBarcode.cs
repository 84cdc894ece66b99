/*
 * Sets up Codabar on Pdf1DBarcode. Initialize fills the symbol table with seven-run patterns (four
 * bars and three spaces) and accepts digits and - $ : / . + as data. It also frames every barcode
 * with 'A' and 'B', which are not accepted inside the data. No check characters are produced, and
 * every symbol value is 0.
 */
using System;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCodabarBarcode : Pdf1DBarcode
    {
        public PdfCodabarBarcode()
        {

        }

        /// <summary>
        /// Calling base() runs Initialize before Data is validated, the same order that
        /// Pdf1DBarcode(string) gives.
        /// </summary>
        public PdfCodabarBarcode(String data) : base()
        {
            Data = data;
        }

        protected override void Initialize()
        {
            // GetBarcodeSymbols adds the start and stop symbols around the data, so "12" is
            // encoded as "A12B".
            startSymbol = 'A';
            stopSymbol = 'B';
            allowedSymbols = "0123456789-$:/.+";

            SymbolTable['0'] = new BarcodeSymbol('0', 0x00, new byte[] { 1, 1, 1, 1, 1, 2, 2 });
            SymbolTable['1'] = new BarcodeSymbol('1', 0x00, new byte[] { 1, 1, 1, 1, 2, 2, 1 });
            SymbolTable['2'] = new BarcodeSymbol('2', 0x00, new byte[] { 1, 1, 1, 2, 1, 1, 2 });
            SymbolTable['3'] = new BarcodeSymbol('3', 0x00, new byte[] { 2, 2, 1, 1, 1, 1, 1 });
            SymbolTable['4'] = new BarcodeSymbol('4', 0x00, new byte[] { 1, 1, 2, 1, 1, 2, 1 });
            SymbolTable['5'] = new BarcodeSymbol('5', 0x00, new byte[] { 2, 1, 1, 1, 1, 2, 1 });
            SymbolTable['6'] = new BarcodeSymbol('6', 0x00, new byte[] { 1, 2, 1, 1, 1, 1, 2 });
            SymbolTable['7'] = new BarcodeSymbol('7', 0x00, new byte[] { 1, 2, 1, 1, 2, 1, 1 });
            SymbolTable['8'] = new BarcodeSymbol('8', 0x00, new byte[] { 1, 2, 2, 1, 1, 1, 1 });
            SymbolTable['9'] = new BarcodeSymbol('9', 0x00, new byte[] { 2, 1, 1, 2, 1, 1, 1 });
            SymbolTable['-'] = new BarcodeSymbol('-', 0x00, new byte[] { 1, 1, 1, 2, 2, 1, 1 });
            SymbolTable['$'] = new BarcodeSymbol('$', 0x00, new byte[] { 1, 1, 2, 2, 1, 1, 1 });
            SymbolTable[':'] = new BarcodeSymbol(':', 0x00, new byte[] { 2, 1, 1, 1, 2, 1, 2 });
            SymbolTable['/'] = new BarcodeSymbol('/', 0x00, new byte[] { 2, 1, 2, 1, 1, 1, 2 });
            SymbolTable['.'] = new BarcodeSymbol('.', 0x00, new byte[] { 2, 1, 2, 1, 2, 1, 1 });
            SymbolTable['+'] = new BarcodeSymbol('+', 0x00, new byte[] { 1, 1, 2, 1, 2, 1, 2 });
            SymbolTable['A'] = new BarcodeSymbol('A', 0x00, new byte[] { 1, 1, 2, 2, 1, 2, 1 });
            SymbolTable['B'] = new BarcodeSymbol('B', 0x00, new byte[] { 1, 2, 1, 2, 1, 1, 2 });


        }
    }
}
