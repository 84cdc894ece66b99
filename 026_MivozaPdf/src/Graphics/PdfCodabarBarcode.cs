using System;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Codabar with fixed start A and stop B; only digits and -$:/.+ are accepted as data.
    /// </summary>
    public class PdfCodabarBarcode : Pdf1DBarcode
    {
        public PdfCodabarBarcode()
        {

        }

        /// <summary>
        /// Calls base() rather than base(data), so Initialize has filled allowedSymbols before Data
        /// is validated.
        /// </summary>
        public PdfCodabarBarcode(String data) : base()
        {
            Data = data;
        }

        protected override void Initialize()
        {
            startSymbol = 'A';
            stopSymbol = 'B';
            allowedSymbols = "0123456789-$:/.+";

            // Seven runs per symbol, bar first; value 0 everywhere because Codabar adds no check
            // digit here.
            valuesHeader['0'] = new DiskAttribute('0', 0x00, new byte[] { 1, 1, 1, 1, 1, 2, 2 });
            valuesHeader['1'] = new DiskAttribute('1', 0x00, new byte[] { 1, 1, 1, 1, 2, 2, 1 });
            valuesHeader['2'] = new DiskAttribute('2', 0x00, new byte[] { 1, 1, 1, 2, 1, 1, 2 });
            valuesHeader['3'] = new DiskAttribute('3', 0x00, new byte[] { 2, 2, 1, 1, 1, 1, 1 });
            valuesHeader['4'] = new DiskAttribute('4', 0x00, new byte[] { 1, 1, 2, 1, 1, 2, 1 });
            valuesHeader['5'] = new DiskAttribute('5', 0x00, new byte[] { 2, 1, 1, 1, 1, 2, 1 });
            valuesHeader['6'] = new DiskAttribute('6', 0x00, new byte[] { 1, 2, 1, 1, 1, 1, 2 });
            valuesHeader['7'] = new DiskAttribute('7', 0x00, new byte[] { 1, 2, 1, 1, 2, 1, 1 });
            valuesHeader['8'] = new DiskAttribute('8', 0x00, new byte[] { 1, 2, 2, 1, 1, 1, 1 });
            valuesHeader['9'] = new DiskAttribute('9', 0x00, new byte[] { 2, 1, 1, 2, 1, 1, 1 });
            valuesHeader['-'] = new DiskAttribute('-', 0x00, new byte[] { 1, 1, 1, 2, 2, 1, 1 });
            valuesHeader['$'] = new DiskAttribute('$', 0x00, new byte[] { 1, 1, 2, 2, 1, 1, 1 });
            valuesHeader[':'] = new DiskAttribute(':', 0x00, new byte[] { 2, 1, 1, 1, 2, 1, 2 });
            valuesHeader['/'] = new DiskAttribute('/', 0x00, new byte[] { 2, 1, 2, 1, 1, 1, 2 });
            valuesHeader['.'] = new DiskAttribute('.', 0x00, new byte[] { 2, 1, 2, 1, 2, 1, 1 });
            valuesHeader['+'] = new DiskAttribute('+', 0x00, new byte[] { 1, 1, 2, 1, 2, 1, 2 });
            valuesHeader['A'] = new DiskAttribute('A', 0x00, new byte[] { 1, 1, 2, 2, 1, 2, 1 });
            valuesHeader['B'] = new DiskAttribute('B', 0x00, new byte[] { 1, 2, 1, 2, 1, 1, 2 });


        }
    }
}
