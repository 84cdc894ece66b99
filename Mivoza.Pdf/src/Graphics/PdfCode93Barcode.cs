/*
 * Sets up the Code 93 symbology for the shared one-dimensional barcode code. Initialize sets the
 * start and stop characters, the 43 accepted input characters and a table giving each character a
 * numeric value and a byte pattern, and it turns checksums on. GetCheckSumSymbols works out two
 * check characters from the data. The second is computed over the data with the first check
 * appended, so the two must be produced in that order. Both sums read values from the SymbolTable
 * that Initialize fills.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode93Barcode : Pdf1DBarcode
    {
        public PdfCode93Barcode()
        {

        }

        /// <summary>
        /// Chains to the parameterless constructor before assigning Data, so the default setup
        /// comes before the data is set.
        /// </summary>
        public PdfCode93Barcode(string data)
            : this()
        {
            this.Data = data;
        }

        /// <summary>
        /// Assigns the character set, the start and stop characters and the symbol table; there is
        /// no gap between characters, and setting enableCheckSum to true is what makes
        /// GetCheckSumSymbols return check characters.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = '*';

            // '\xff' is the same character as the 'ÿ' key added to SymbolTable below, so the stop
            // symbol has its own table entry.
            this.stopSymbol = '\xff';

            this.allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

            this.enableCheckSum = true;

            this.intercharacterGapSize = 0;

            // Each entry stores the character, its numeric value and a byte pattern; the values
            // run from 0 to 42 in allowedSymbols order and are what the checksum multiplies by its
            // weights.
            this.SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 3, 1, 1, 1, 2 });
            this.SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 1, 1, 2, 1, 3 });
            this.SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 1, 3, 1, 2 });
            this.SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 1, 1, 4, 1, 1 });
            this.SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 2, 1, 1, 1, 3 });
            this.SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 1, 2, 1, 2 });
            this.SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 1, 3, 1, 1 });
            this.SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 1, 1, 4 });
            this.SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 1, 3, 1, 2, 1, 1 });
            this.SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 4, 1, 1, 1, 1 });
            this.SymbolTable['A'] = new BarcodeSymbol('A', 10, new byte[] { 2, 1, 1, 1, 1, 3 });
            this.SymbolTable['B'] = new BarcodeSymbol('B', 11, new byte[] { 2, 1, 1, 2, 1, 2 });
            this.SymbolTable['C'] = new BarcodeSymbol('C', 12, new byte[] { 2, 1, 1, 3, 1, 1 });
            this.SymbolTable['D'] = new BarcodeSymbol('D', 13, new byte[] { 2, 2, 1, 1, 1, 2 });
            this.SymbolTable['E'] = new BarcodeSymbol('E', 14, new byte[] { 2, 2, 1, 2, 1, 1 });
            this.SymbolTable['F'] = new BarcodeSymbol('F', 15, new byte[] { 2, 3, 1, 1, 1, 1 });
            this.SymbolTable['G'] = new BarcodeSymbol('G', 16, new byte[] { 1, 1, 2, 1, 1, 3 });
            this.SymbolTable['H'] = new BarcodeSymbol('H', 17, new byte[] { 1, 1, 2, 2, 1, 2 });
            this.SymbolTable['I'] = new BarcodeSymbol('I', 18, new byte[] { 1, 1, 2, 3, 1, 1 });
            this.SymbolTable['J'] = new BarcodeSymbol('J', 19, new byte[] { 1, 2, 2, 1, 1, 2 });
            this.SymbolTable['K'] = new BarcodeSymbol('K', 20, new byte[] { 1, 3, 2, 1, 1, 1 });
            this.SymbolTable['L'] = new BarcodeSymbol('L', 21, new byte[] { 1, 1, 1, 1, 2, 3 });
            this.SymbolTable['M'] = new BarcodeSymbol('M', 22, new byte[] { 1, 1, 1, 2, 2, 2 });
            this.SymbolTable['N'] = new BarcodeSymbol('N', 23, new byte[] { 1, 1, 1, 3, 2, 1 });
            this.SymbolTable['O'] = new BarcodeSymbol('O', 24, new byte[] { 1, 2, 1, 1, 2, 2 });
            this.SymbolTable['P'] = new BarcodeSymbol('P', 25, new byte[] { 1, 3, 1, 1, 2, 1 });
            this.SymbolTable['Q'] = new BarcodeSymbol('Q', 26, new byte[] { 2, 1, 2, 1, 1, 2 });
            this.SymbolTable['R'] = new BarcodeSymbol('R', 27, new byte[] { 2, 1, 2, 2, 1, 1 });
            this.SymbolTable['S'] = new BarcodeSymbol('S', 28, new byte[] { 2, 1, 1, 1, 2, 2 });
            this.SymbolTable['T'] = new BarcodeSymbol('T', 29, new byte[] { 2, 1, 1, 2, 2, 1 });
            this.SymbolTable['U'] = new BarcodeSymbol('U', 30, new byte[] { 2, 2, 1, 1, 2, 1 });
            this.SymbolTable['V'] = new BarcodeSymbol('V', 31, new byte[] { 2, 2, 2, 1, 1, 1 });
            this.SymbolTable['W'] = new BarcodeSymbol('W', 32, new byte[] { 1, 1, 2, 1, 2, 2 });
            this.SymbolTable['X'] = new BarcodeSymbol('X', 33, new byte[] { 1, 1, 2, 2, 2, 1 });
            this.SymbolTable['Y'] = new BarcodeSymbol('Y', 34, new byte[] { 1, 2, 2, 1, 2, 1 });
            this.SymbolTable['Z'] = new BarcodeSymbol('Z', 35, new byte[] { 1, 2, 3, 1, 1, 1 });
            this.SymbolTable['-'] = new BarcodeSymbol('-', 36, new byte[] { 1, 2, 1, 1, 3, 1 });
            this.SymbolTable['.'] = new BarcodeSymbol('.', 37, new byte[] { 3, 1, 1, 1, 1, 2 });
            this.SymbolTable[' '] = new BarcodeSymbol(' ', 38, new byte[] { 3, 1, 1, 2, 1, 1 });
            this.SymbolTable['$'] = new BarcodeSymbol('$', 39, new byte[] { 3, 2, 1, 1, 1, 1 });
            this.SymbolTable['/'] = new BarcodeSymbol('/', 40, new byte[] { 1, 1, 2, 1, 3, 1 });
            this.SymbolTable['+'] = new BarcodeSymbol('+', 41, new byte[] { 1, 1, 3, 1, 2, 1 });
            this.SymbolTable['%'] = new BarcodeSymbol('%', 42, new byte[] { 2, 1, 1, 1, 3, 1 });
            this.SymbolTable['*'] = new BarcodeSymbol('*', 0, new byte[] { 1, 1, 1, 1, 4, 1 });
            this.SymbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[] { 1, 1, 1, 1, 4, 1, 1 });
            // Values 43 to 46 belong to characters outside allowedSymbols; together with 0 to 42
            // they give an entry for every remainder from 0 to 46 that the modulo-47 sums can
            // produce.
            this.SymbolTable['û'] = new BarcodeSymbol('û', 43, new byte[] { 1, 2, 1, 2, 2, 1 });
            this.SymbolTable['ü'] = new BarcodeSymbol('ü', 44, new byte[] { 3, 1, 2, 1, 1, 1 });
            this.SymbolTable['ý'] = new BarcodeSymbol('ý', 45, new byte[] { 3, 1, 1, 1, 2, 1 });
            this.SymbolTable['þ'] = new BarcodeSymbol('þ', 46, new byte[] { 1, 2, 2, 2, 1, 1 });
        }

        /// <summary>
        /// Returns a two-element array holding the first and second check characters, or null when
        /// checksums are disabled. A slot stays '\0' when GetSymbolByValue returns '\0' for its
        /// sum.
        /// </summary>
        protected internal override char[] GetCheckSumSymbols()
        {
            
            if (this.enableCheckSum)
            {
                char[] checkSumSymbols = new char[2];

                int accumulator = 0;
                // Uses the data as rewritten by GetDataToEncode, so a subclass that replaces
                // characters has its rewritten form weighted.
                string encodedData = this.GetDataToEncode(this.data);
                int encodedDataLength = encodedData.Length;
                int i;
                int weight;
                BarcodeSymbol value;
                for (i = 0; i < encodedDataLength; i++)
                {
                    // Weights count from the rightmost character, starting at 1 for the last, and
                    // repeat from 1 to 20; for "AB", A gets 2 and B gets 1, giving 10*2 + 11*1 =
                    // 31.
                    weight = (encodedDataLength - i) % 20;
                    if (weight == 0)
                    {
                        weight = 20;
                    }
                    value = this.SymbolTable[encodedData[i]];
                    if (value != null)
                    {
                        accumulator += value.Value * weight;
                    }
                }

                // Reduces the sum to the range 0 to 46; 31 stays 31.
                accumulator %= 47;

                // GetSymbolByValue turns the remainder back into a character, which for 31 is the
                // table entry 'V'. It is appended only when nonzero, and the second sum then
                // covers it.
                char checkSumSymbol1 = this.GetSymbolByValue(accumulator);
                if (checkSumSymbol1 != 0)
                {
                    checkSumSymbols[0] = checkSumSymbol1;
                    encodedData += checkSumSymbol1;
                }

                // Repeats the weighting over the data plus the first check, with weights from 1 to
                // 15: "ABV" gives 10*3 + 11*2 + 31*1 = 83, and 83 mod 47 = 36, the value of '-'.
                accumulator = 0;
                encodedDataLength = encodedData.Length;
                int k;
                for (k = 0; k < encodedDataLength; k++)
                {
                    weight = (encodedDataLength - k) % 15;
                    if (weight == 0)
                    {
                        weight = 15;
                    }
                    BarcodeSymbol valueNormal = this.SymbolTable[encodedData[k]];
                    if (valueNormal != null)
                    {
                        accumulator += valueNormal.Value * weight;
                    }
                }
                accumulator %= 47;

                char checkSumSymbol2 = this.GetSymbolByValue(accumulator);
                if (checkSumSymbol2 != 0)
                {
                    checkSumSymbols[1] = checkSumSymbol2;
                }

                return checkSumSymbols;

            }
            // Reached only when enableCheckSum is false.
            return null;
        }
    }
}
