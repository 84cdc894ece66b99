using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Code 32 barcode.
    /// </summary>
    public class PdfCode32Barcode : PdfCode39Barcode
    {
        /// <summary>
        /// A character's index in this string is its base-32 digit value. Each character's
        /// SymbolTable entry carries that same index as its value, for example 'B' is 10 and 'Z' is
        /// 31, so the string and the table must be changed together.
        /// </summary>
        private string variableHeader = "0123456789BCDFGHJKLMNPQRSTUVWXYZ";

        /// <summary>
        /// Constructs PdfCode32Barcode instance.
        /// </summary>
        public PdfCode32Barcode()
        {
        }

        /// <summary>
        /// Constructs PdfCode32Barcode instance.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfCode32Barcode(string data)
        {
            // Data is assigned through the property after the parameterless base constructor has
            // run, rather than being passed to a base constructor.
            Data = data;
        }

        /// <summary>
        /// Performs barcode initialization.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = '*';
            this.stopSymbol = '*';
            this.wideToNarrowRatio = 3;
            this.allowedSymbols = "0123456789";
            // A required length of eight matches GetCheckSumSymbols, which reads data[0] through
            // data[7]. Data shorter than eight characters makes that read throw
            // IndexOutOfRangeException.
            this.requiredLength = new int[] { 8 };
            this.showCheckSum = true;

            this.SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
            this.SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
            this.SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
            this.SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
            this.SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
            this.SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
            this.SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
            this.SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
            this.SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
            this.SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
            this.SymbolTable['B'] = new BarcodeSymbol('B', 10, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
            this.SymbolTable['C'] = new BarcodeSymbol('C', 11, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
            this.SymbolTable['D'] = new BarcodeSymbol('D', 12, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
            this.SymbolTable['F'] = new BarcodeSymbol('F', 13, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
            this.SymbolTable['G'] = new BarcodeSymbol('G', 14, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
            this.SymbolTable['H'] = new BarcodeSymbol('H', 15, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
            this.SymbolTable['J'] = new BarcodeSymbol('J', 16, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
            this.SymbolTable['K'] = new BarcodeSymbol('K', 17, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
            this.SymbolTable['L'] = new BarcodeSymbol('L', 18, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
            this.SymbolTable['M'] = new BarcodeSymbol('M', 19, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
            this.SymbolTable['N'] = new BarcodeSymbol('N', 20, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
            this.SymbolTable['P'] = new BarcodeSymbol('P', 21, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
            this.SymbolTable['Q'] = new BarcodeSymbol('Q', 22, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
            this.SymbolTable['R'] = new BarcodeSymbol('R', 23, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
            this.SymbolTable['S'] = new BarcodeSymbol('S', 24, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
            this.SymbolTable['T'] = new BarcodeSymbol('T', 25, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
            this.SymbolTable['U'] = new BarcodeSymbol('U', 26, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
            this.SymbolTable['V'] = new BarcodeSymbol('V', 27, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
            this.SymbolTable['W'] = new BarcodeSymbol('W', 28, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
            this.SymbolTable['X'] = new BarcodeSymbol('X', 29, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
            this.SymbolTable['Y'] = new BarcodeSymbol('Y', 30, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
            this.SymbolTable['Z'] = new BarcodeSymbol('Z', 31, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
            this.SymbolTable['*'] = new BarcodeSymbol('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
        }

        /// <summary>
        /// Gets checksum symbols.
        /// </summary>
        /// <returns>Checksum symbols.</returns>
        internal protected override char[] GetCheckSumSymbols()
        {
            // Digits at positions 0, 2, 4 and 6 count at face value, and digits at positions 1, 3,
            // 5 and 7 are doubled. For "12345678", the plain digits sum to 1+3+5+7 = 16, and the
            // doubled values 4, 8, 12 and 16 give a digit sum of 4+8+1+2+1+6 = 22, so the check
            // digit is (22+16) % 10 = 8.
            int s0 = this.data[0] - '0';
            int s1 = 2 * (this.data[1] - '0');
            int s2 = this.data[2] - '0';
            int s3 = 2 * (this.data[3] - '0');
            int s4 = this.data[4] - '0';
            int s5 = 2 * (this.data[5] - '0');
            int s6 = this.data[6] - '0';
            int s7 = 2 * (this.data[7] - '0');

            // The /10 and %10 terms add the two digits of each doubled value. A doubled digit is
            // at most 18, so each /10 term is 0 or 1.
            int dig_sum = s1 / 10 + s3 / 10 + s5 / 10 + s7 / 10 + s1 % 10 + s3 % 10 + s5 % 10 + s7 % 10;
            int sum = s0 + s2 + s4 + s6;
            int total_sum = (dig_sum + sum) % 10;
            int checksum = total_sum;

            // The single check digit, 0 to 9, is returned as its character: '8' for the example
            // above.
            return new char[] { (char)(checksum + '0') };
        }

        /// <summary>
        /// Gets barcode symbols.
        /// </summary>
        /// <returns>Barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            // '*' is added at each end only when showStartStopCharacters is true and the symbol is
            // not '\x0'.
            string startPattern = startSymbol == '\x0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
            string stopPattern = stopSymbol == '\x0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);

            char[] checkSumChars = null;
            string checkSumPattern = "";
            checkSumChars = GetCheckSumSymbols();
            if (checkSumChars != null)
            {
                for (int i = 0; i < checkSumChars.Length; i++)
                {
                    checkSumPattern += checkSumChars[i];
                }
            }

            // The check digit is appended before the base-32 conversion, so "123456788" is
            // converted as one number and the check digit does not appear as a separate symbol.
            return startPattern + GetDataToEncode(data + checkSumPattern) + stopPattern;
        }

        /// <summary>
        /// Encodes given data string.
        /// </summary>
        /// <param name="originalData">Data to encode.</param>
        /// <returns>Encoded data string.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder pattern = new StringBuilder();
            // A nine-digit input is at most 999,999,999, which fits in an int and is below 32^6 =
            // 1,073,741,824, so six base-32 digits hold it without loss.
            int i = int.Parse(originalData);
            // Exactly six base-32 digits are produced, so a value of zero gives "000000".
            for (int n = 0; n < 6; n++)
            {
                // Each pass takes the lowest base-32 digit and inserts its character at the front,
                // so the most significant digit ends up first. For 123456788 the remainders are
                // 20, 8, 19, 23, 21 and 3, which give the string "3PRM8N".
                int h = i % 32;
                i = i / 32;
                pattern.Insert(0, this.variableHeader[h]);

            }
            // Leading zeros pad the output to six symbols. For example, 1,000,000 in base 32 is
            // "00YJL0".
            return pattern.ToString();
        }

        /// <summary>
        /// Gets barcode text.
        /// </summary>
        /// <returns>Barcode text.</returns>
        protected override string GetBarcodeText()
        {
            // 'A' is placed in front of whatever text the base class returns, by char-plus-string
            // concatenation.
            return 'A' + base.GetBarcodeText();
        }
    }
}
