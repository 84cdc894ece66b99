using System;
using System.Text;
using Mivoza.Pdf.NetStandard;
using Codeword = Mivoza.Pdf.NetStandard.BarcodeSymbol;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Code128-C barcode.
    /// </summary>
    public class PdfCode128CBarcode : PdfCode128Barcode
    {
        /// <summary>
        /// Identifies the switch to code set A.
        /// </summary>
        internal const char codeASymbol = (char)250;
        /// <summary>
        /// Identifies the switch to code set B.
        /// </summary>
        internal const char codeBSymbol = (char)251;

        /// <summary>
        /// Initializes new instance of <see cref="PdfCode128CBarcode" /> class.
        /// </summary>
        public PdfCode128CBarcode()
        {
        }

        /// <summary>
        /// Initializes new instance of <see cref="PdfCode128CBarcode" /> class with data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfCode128CBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            // Runs first so that the start symbol, alphabet and table entries set below take
            // precedence over any values the base assigns to the same members.
            base.Initialize();

            // The table gives '\xFE' the value 105, which is the value the checksum starts from.
            startSymbol = '\xFE';

            allowedSymbols = "0123456789\u00F0";

            // Symbols
            SymbolTable['\x00'] = new Codeword('\x00', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
            // Each key from '\x00' to '\x63' has a Value equal to its own code, so a character
            // built from a digit pair, such as (char)47 from "47", finds the codeword of value 47
            // directly.
            SymbolTable['\x01'] = new Codeword('\x01', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
            SymbolTable['\x02'] = new Codeword('\x02', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
            SymbolTable['\x03'] = new Codeword('\x03', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
            SymbolTable['\x04'] = new Codeword('\x04', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
            SymbolTable['\x05'] = new Codeword('\x05', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
            SymbolTable['\x06'] = new Codeword('\x06', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
            SymbolTable['\x07'] = new Codeword('\x07', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
            SymbolTable['\x08'] = new Codeword('\x08', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
            SymbolTable['\x09'] = new Codeword('\x09', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
            SymbolTable['\x0A'] = new Codeword('\x0A', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            SymbolTable['\x0B'] = new Codeword('\x0B', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            SymbolTable['\x0C'] = new Codeword('\x0C', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            SymbolTable['\x0D'] = new Codeword('\x0D', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            SymbolTable['\x0E'] = new Codeword('\x0E', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            SymbolTable['\x0F'] = new Codeword('\x0F', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            SymbolTable['\x10'] = new Codeword('\x10', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            SymbolTable['\x11'] = new Codeword('\x11', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            SymbolTable['\x12'] = new Codeword('\x12', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            SymbolTable['\x13'] = new Codeword('\x13', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            SymbolTable['\x14'] = new Codeword('\x14', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            SymbolTable['\x15'] = new Codeword('\x15', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            SymbolTable['\x16'] = new Codeword('\x16', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            SymbolTable['\x17'] = new Codeword('\x17', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            SymbolTable['\x18'] = new Codeword('\x18', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            SymbolTable['\x19'] = new Codeword('\x19', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            SymbolTable['\x1A'] = new Codeword('\x1A', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            SymbolTable['\x1B'] = new Codeword('\x1B', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            SymbolTable['\x1C'] = new Codeword('\x1C', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            SymbolTable['\x1D'] = new Codeword('\x1D', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            SymbolTable['\x1E'] = new Codeword('\x1E', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            SymbolTable['\x1F'] = new Codeword('\x1F', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            SymbolTable['\x20'] = new Codeword('\x20', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            SymbolTable['\x21'] = new Codeword('\x21', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            SymbolTable['\x22'] = new Codeword('\x22', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            SymbolTable['\x23'] = new Codeword('\x23', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            SymbolTable['\x24'] = new Codeword('\x24', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            SymbolTable['\x25'] = new Codeword('\x25', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            SymbolTable['\x26'] = new Codeword('\x26', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            SymbolTable['\x27'] = new Codeword('\x27', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            SymbolTable['\x28'] = new Codeword('\x28', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            SymbolTable['\x29'] = new Codeword('\x29', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            SymbolTable['\x2A'] = new Codeword('\x2A', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            SymbolTable['\x2B'] = new Codeword('\x2B', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            SymbolTable['\x2C'] = new Codeword('\x2C', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            SymbolTable['\x2D'] = new Codeword('\x2D', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            SymbolTable['\x2E'] = new Codeword('\x2E', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            SymbolTable['\x2F'] = new Codeword('\x2F', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            SymbolTable['\x30'] = new Codeword('\x30', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            SymbolTable['\x31'] = new Codeword('\x31', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            SymbolTable['\x32'] = new Codeword('\x32', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            SymbolTable['\x33'] = new Codeword('\x33', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            SymbolTable['\x34'] = new Codeword('\x34', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            SymbolTable['\x35'] = new Codeword('\x35', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            SymbolTable['\x36'] = new Codeword('\x36', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            SymbolTable['\x37'] = new Codeword('\x37', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            SymbolTable['\x38'] = new Codeword('\x38', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            SymbolTable['\x39'] = new Codeword('\x39', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            SymbolTable['\x3A'] = new Codeword('\x3A', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            SymbolTable['\x3B'] = new Codeword('\x3B', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            SymbolTable['\x3C'] = new Codeword('\x3C', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            SymbolTable['\x3D'] = new Codeword('\x3D', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            SymbolTable['\x3E'] = new Codeword('\x3E', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            SymbolTable['\x3F'] = new Codeword('\x3F', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            SymbolTable['\x40'] = new Codeword('\x40', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            SymbolTable['\x41'] = new Codeword('\x41', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            SymbolTable['\x42'] = new Codeword('\x42', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            SymbolTable['\x43'] = new Codeword('\x43', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            SymbolTable['\x44'] = new Codeword('\x44', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            SymbolTable['\x45'] = new Codeword('\x45', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            SymbolTable['\x46'] = new Codeword('\x46', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            SymbolTable['\x47'] = new Codeword('\x47', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            SymbolTable['\x48'] = new Codeword('\x48', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            SymbolTable['\x49'] = new Codeword('\x49', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            SymbolTable['\x4A'] = new Codeword('\x4A', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            SymbolTable['\x4B'] = new Codeword('\x4B', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            SymbolTable['\x4C'] = new Codeword('\x4C', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            SymbolTable['\x4D'] = new Codeword('\x4D', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            SymbolTable['\x4E'] = new Codeword('\x4E', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            SymbolTable['\x4F'] = new Codeword('\x4F', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            SymbolTable['\x50'] = new Codeword('\x50', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            SymbolTable['\x51'] = new Codeword('\x51', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            SymbolTable['\x52'] = new Codeword('\x52', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            SymbolTable['\x53'] = new Codeword('\x53', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            SymbolTable['\x54'] = new Codeword('\x54', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            SymbolTable['\x55'] = new Codeword('\x55', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            SymbolTable['\x56'] = new Codeword('\x56', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            SymbolTable['\x57'] = new Codeword('\x57', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            SymbolTable['\x58'] = new Codeword('\x58', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            SymbolTable['\x59'] = new Codeword('\x59', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            SymbolTable['\x5A'] = new Codeword('\x5A', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            SymbolTable['\x5B'] = new Codeword('\x5B', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            SymbolTable['\x5C'] = new Codeword('\x5C', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            SymbolTable['\x5D'] = new Codeword('\x5D', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            SymbolTable['\x5E'] = new Codeword('\x5E', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            SymbolTable['\x5F'] = new Codeword('\x5F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            SymbolTable['\x60'] = new Codeword('\x60', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            SymbolTable['\x61'] = new Codeword('\x61', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            SymbolTable['\x62'] = new Codeword('\x62', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            SymbolTable['\x63'] = new Codeword('\x63', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            // Value 102 lies outside the 0 to 99 range of digit pairs, so this marker never
            // collides with a pair character.
            SymbolTable['\xF0'] = new Codeword('\xF0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            SymbolTable[codeASymbol] = new Codeword(codeASymbol, 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            SymbolTable[codeBSymbol] = new Codeword(codeBSymbol, 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            SymbolTable['\xFE'] = new Codeword('\xFE', 105, new byte[] { 2, 1, 1, 2, 3, 2 });
            // Its value -1 lies outside the 0 to 102 range that the checksum can take.
            SymbolTable['\xFF'] = new Codeword('\xFF', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        /// <summary>
        /// Gets the check-sum symbols characters array.
        /// </summary>
        /// <returns>The check-sum symbols characters array.</returns>
        protected override internal char[] GetCheckSumSymbols()
        {
            // When checksums are disabled, the method skips the calculation and returns null at
            // the end.
            if (enableCheckSum)
            {
                // The local codeword shadows the startSymbol field; this.startSymbol is the key
                // character, and the local variable is the table entry found for it.
                var startSymbol = SymbolTable[this.startSymbol];
                // The start symbol's Value is added unweighted (weight 1).
                int checksum = startSymbol.Value;

                // Virtual, so a subclass can compute the checksum over text other than the raw
                // data.
                string dataForChecksum = GetDataForChecksum();
                if (dataForChecksum.Replace("\u00F0", string.Empty).Length % 2 == 1)
                {
                    dataForChecksum = "0" + dataForChecksum;
                }

                int weight = 1;
                for (int i = 0; i < dataForChecksum.Length; i += 2)
                {
                    if (dataForChecksum[i] == '\u00F0')
                    {
                        checksum += SymbolTable['\u00F0'].Value * weight++;
                        i -= 1;
                        continue;
                    }
                    // Two digits parse to a value from 0 to 99, which is also the key of that
                    // pair's table entry.
                    int value = Int32.Parse(dataForChecksum.Substring(i, 2));
                    Codeword symbol = SymbolTable[(char)value];
                    if (symbol != null)
                    {
                        checksum += (symbol.Value * weight);
                    }
                    // The weight advances even when no entry is found, so later positions keep
                    // their weights.
                    weight++;
                }

                // For "1234": 105 + 12×1 + 34×2 = 185, and 185 % 103 = 82, so the check symbol is
                // the entry of value 82. For "123", padded to "0123": 105 + 1 + 23×2 = 152, which
                // gives 49.
                checksum %= 103;

                // Looks up the symbol character whose codeword Value equals the remainder and
                // returns it as the single check character.
                var result = GetSymbolByValue(checksum);

                return new[] { result };
            }

            return null;
        }

        /// <summary>
        /// Gets the data to use for checksum calculation.
        /// </summary>
        /// <returns>The data to use for checksum calculation.</returns>
        protected internal virtual string GetDataForChecksum() => data;

        /// <summary>
        /// Gets processed data for encoding.
        /// </summary>
        /// <param name="originalData">Original data (without stop and start symbols).</param>
        /// <returns>The data for encoding.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            var dataToEncode = new StringBuilder();

            // A leading zero keeps the numeric value but makes the digit count even.
            string evenOriginalData = originalData;
            // A leading zero keeps the numeric value but makes the digit count even. For example, "123"
            // becomes "0123".
            if (originalData.Replace("\u00F0", string.Empty).Length % 2 == 1)
            {
                evenOriginalData = "0" + evenOriginalData;
            }

            for (int i = 0; i < evenOriginalData.Length; i += 2)
            {
                if (evenOriginalData[i] == '\u00F0')
                {
                    dataToEncode.Append('\u00F0');
                    i -= 1;
                    continue;
                }
                // For example, "07" becomes (char)7 and "99" becomes (char)99; these are the
                // SymbolTable keys that select each codeword.
                var currentChar = (char)Int32.Parse(evenOriginalData.Substring(i, 2));
                dataToEncode.Append(currentChar);
            }

            return dataToEncode.ToString();
        }
    }
}
