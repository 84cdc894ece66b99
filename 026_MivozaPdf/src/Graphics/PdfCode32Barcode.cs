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
        /// These are the 32 base-32 digits in value order. The position of a character is its digit
        /// value, matching the second argument of its valuesHeader entry below.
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
            // Exactly eight data digits are required. GetCheckSumSymbols reads indexes 0 through 7
            // without bounds checks.
            this.requiredLength = new int[] { 8 };
            this.showCheckSum = true;

            // Only the characters in variableHeader and '*' get patterns, since GetDataToEncode
            // emits nothing else.
            this.valuesHeader['0'] = new DiskAttribute('0', 0, new byte[] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
            this.valuesHeader['1'] = new DiskAttribute('1', 1, new byte[] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
            this.valuesHeader['2'] = new DiskAttribute('2', 2, new byte[] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
            this.valuesHeader['3'] = new DiskAttribute('3', 3, new byte[] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
            this.valuesHeader['4'] = new DiskAttribute('4', 4, new byte[] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
            this.valuesHeader['5'] = new DiskAttribute('5', 5, new byte[] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
            this.valuesHeader['6'] = new DiskAttribute('6', 6, new byte[] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
            this.valuesHeader['7'] = new DiskAttribute('7', 7, new byte[] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
            this.valuesHeader['8'] = new DiskAttribute('8', 8, new byte[] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
            this.valuesHeader['9'] = new DiskAttribute('9', 9, new byte[] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
            this.valuesHeader['B'] = new DiskAttribute('B', 10, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
            this.valuesHeader['C'] = new DiskAttribute('C', 11, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
            this.valuesHeader['D'] = new DiskAttribute('D', 12, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
            this.valuesHeader['F'] = new DiskAttribute('F', 13, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
            this.valuesHeader['G'] = new DiskAttribute('G', 14, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
            this.valuesHeader['H'] = new DiskAttribute('H', 15, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
            this.valuesHeader['J'] = new DiskAttribute('J', 16, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
            this.valuesHeader['K'] = new DiskAttribute('K', 17, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
            this.valuesHeader['L'] = new DiskAttribute('L', 18, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
            this.valuesHeader['M'] = new DiskAttribute('M', 19, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
            this.valuesHeader['N'] = new DiskAttribute('N', 20, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
            this.valuesHeader['P'] = new DiskAttribute('P', 21, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
            this.valuesHeader['Q'] = new DiskAttribute('Q', 22, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
            this.valuesHeader['R'] = new DiskAttribute('R', 23, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
            this.valuesHeader['S'] = new DiskAttribute('S', 24, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
            this.valuesHeader['T'] = new DiskAttribute('T', 25, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
            this.valuesHeader['U'] = new DiskAttribute('U', 26, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
            this.valuesHeader['V'] = new DiskAttribute('V', 27, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
            this.valuesHeader['W'] = new DiskAttribute('W', 28, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
            this.valuesHeader['X'] = new DiskAttribute('X', 29, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
            this.valuesHeader['Y'] = new DiskAttribute('Y', 30, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
            this.valuesHeader['Z'] = new DiskAttribute('Z', 31, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
            this.valuesHeader['*'] = new DiskAttribute('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
        }

        /// <summary>
        /// Gets checksum symbols.
        /// </summary>
        /// <returns>Checksum symbols.</returns>
        internal protected override char[] GetCheckSumSymbols()
        {
            // Digits at even positions are added as they are. Digits at odd positions are doubled,
            // and the two decimal digits of each product are summed.
            int s0 = this.data[0] - '0';
            int s1 = 2 * (this.data[1] - '0');
            int s2 = this.data[2] - '0';
            int s3 = 2 * (this.data[3] - '0');
            int s4 = this.data[4] - '0';
            int s5 = 2 * (this.data[5] - '0');
            int s6 = this.data[6] - '0';
            int s7 = 2 * (this.data[7] - '0');

            // For example, doubling 7 gives 14, which contributes 1 + 4 = 5. Each doubled digit
            // contributes between 0 and 9.
            int dig_sum = s1 / 10 + s3 / 10 + s5 / 10 + s7 / 10 + s1 % 10 + s3 % 10 + s5 % 10 + s7 % 10;
            int sum = s0 + s2 + s4 + s6;
            // The check digit is the total modulo 10, taken as it is rather than subtracted from
            // 10. For example, a total of 37 gives a check digit of 7.
            int total_sum = (dig_sum + sum) % 10;
            int checksum = total_sum;

            return new char[] { (char)(checksum + '0') };
        }

        /// <summary>
        /// Gets barcode symbols.
        /// </summary>
        /// <returns>Barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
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

            // The eight digits plus the check digit are converted to base 32 as one number. The
            // nine digits stay below 1,000,000,000, which fits in an int.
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
            // int.Parse sees the full nine-digit string, including the check digit. Leading zeros
            // only lower the value.
            int i = int.Parse(originalData);
            // Exactly six base-32 digits are produced, so a value of zero gives "000000".
            for (int n = 0; n < 6; n++)
            {
                int h = i % 32;
                i = i / 32;
                // Inserting at the front turns the remainders, which come out least significant
                // first, into most-significant-first order.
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
            // The human-readable text is prefixed with 'A', while the encoded bars come from
            // GetBarcodeSymbols.
            return 'A' + base.GetBarcodeText();
        }
    }
}
