/*
 * Turns a digit string into the symbol sequence for an interleaved 2 of 5 barcode, with one table
 * symbol for each pair of digits. Initialize fills SymbolTable with one entry for each pair value
 * from 0 to 99, keyed by the char whose code equals that value, plus separate start and stop
 * entries. GetBarcodeSymbols adds any checksum characters to the end of data and passes the result
 * to GetDataToEncode. It then wraps the encoded string in the start and stop characters when they
 * are shown. GetDataToEncode pads odd-length input with a leading zero and turns each two-digit
 * pair into the char with that numeric code, so its output matches the table keys directly.
 */
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Code 25 Interleaved 2 of 5 barcode.
    /// </summary>
    public class PdfCode25InterleavedBarcode : PdfCode25Barcode
    {
        /// <summary>
        /// Constructs PdfCode25InterleavedBarcode instance.
        /// </summary>
        public PdfCode25InterleavedBarcode()
        {
        }

        /// <summary>
        /// Constructs PdfCode25InterleavedBarcode instance.
        /// </summary>
        /// <param name="data">Data to encode.</param>
        public PdfCode25InterleavedBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Performs barcode initialization.
        /// </summary>
        protected override void Initialize()
        {
            // The start and stop characters are themselves SymbolTable keys, added at the end of
            // Initialize. Their codes lie outside 0 to 99, so GetBarcodeSymbols can place them in
            // the same symbol string as the encoded pairs without matching any pair key.
            startSymbol = 'þ';
            stopSymbol = 'ÿ';
            // allowedSymbols holds only the ten decimal digits, which int.Parse in GetDataToEncode
            // needs for each pair. The table keys are instead the pair codes produced from those
            // digits, so the input text and the keys are different character sets.
            allowedSymbols = "0123456789";

            intercharacterGapSize = 0;
            wideToNarrowRatio = 3;

            // Entries from '\x00' to 'c' each pair a char with a value equal to its code, for
            // example ' ' with 32 and 'c' with 99, and give it a ten-element width array. There is
            // one entry for every pair from 00 to 99. GetDataToEncode emits exactly these chars,
            // so removing or re-keying an entry leaves that pair without a lookup.
            SymbolTable['\x00'] = new BarcodeSymbol('\x00', 0, new byte[] { 1, 1, 1, 1, 2, 2, 2, 2, 1, 1 });
            SymbolTable['\x01'] = new BarcodeSymbol('\x01', 1, new byte[] { 1, 2, 1, 1, 2, 1, 2, 1, 1, 2 });
            SymbolTable['\x02'] = new BarcodeSymbol('\x02', 2, new byte[] { 1, 1, 1, 2, 2, 1, 2, 1, 1, 2 });
            SymbolTable['\x03'] = new BarcodeSymbol('\x03', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1, 1, 1 });
            SymbolTable['\x04'] = new BarcodeSymbol('\x04', 4, new byte[] { 1, 1, 1, 1, 2, 2, 2, 1, 1, 2 });
            SymbolTable['\x05'] = new BarcodeSymbol('\x05', 5, new byte[] { 1, 2, 1, 1, 2, 2, 2, 1, 1, 1 });
            SymbolTable['\x06'] = new BarcodeSymbol('\x06', 6, new byte[] { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 });
            SymbolTable['\x07'] = new BarcodeSymbol('\x07', 7, new byte[] { 1, 1, 1, 1, 2, 1, 2, 2, 1, 2 });
            SymbolTable['\x08'] = new BarcodeSymbol('\x08', 8, new byte[] { 1, 2, 1, 1, 2, 1, 2, 2, 1, 1 });
            SymbolTable['\x09'] = new BarcodeSymbol('\x09', 9, new byte[] { 1, 1, 1, 2, 2, 1, 2, 2, 1, 1 });
            SymbolTable['\x0A'] = new BarcodeSymbol('\x0A', 10, new byte[] { 2, 1, 1, 1, 1, 2, 1, 2, 2, 1 });
            SymbolTable['\x0B'] = new BarcodeSymbol('\x0B', 11, new byte[] { 2, 2, 1, 1, 1, 1, 1, 1, 2, 2 });
            SymbolTable['\x0C'] = new BarcodeSymbol('\x0C', 12, new byte[] { 2, 1, 1, 2, 1, 1, 1, 1, 2, 2 });
            SymbolTable['\x0D'] = new BarcodeSymbol('\x0D', 13, new byte[] { 2, 2, 1, 2, 1, 1, 1, 1, 2, 1 });
            SymbolTable['\x0E'] = new BarcodeSymbol('\x0E', 14, new byte[] { 2, 1, 1, 1, 1, 2, 1, 1, 2, 2 });
            SymbolTable['\x0F'] = new BarcodeSymbol('\x0F', 15, new byte[] { 2, 2, 1, 1, 1, 2, 1, 1, 2, 1 });
            SymbolTable['\x10'] = new BarcodeSymbol('\x10', 16, new byte[] { 2, 1, 1, 2, 1, 2, 1, 1, 2, 1 });
            SymbolTable['\x11'] = new BarcodeSymbol('\x11', 17, new byte[] { 2, 1, 1, 1, 1, 1, 1, 2, 2, 2 });
            SymbolTable['\x12'] = new BarcodeSymbol('\x12', 18, new byte[] { 2, 2, 1, 1, 1, 1, 1, 2, 2, 1 });
            SymbolTable['\x13'] = new BarcodeSymbol('\x13', 19, new byte[] { 2, 1, 1, 2, 1, 1, 1, 2, 2, 1 });
            SymbolTable['\x14'] = new BarcodeSymbol('\x14', 20, new byte[] { 1, 1, 2, 1, 1, 2, 1, 2, 2, 1 });
            SymbolTable['\x15'] = new BarcodeSymbol('\x15', 21, new byte[] { 1, 2, 2, 1, 1, 1, 1, 1, 2, 2 });
            SymbolTable['\x16'] = new BarcodeSymbol('\x16', 22, new byte[] { 1, 1, 2, 2, 1, 1, 1, 1, 2, 2 });
            SymbolTable['\x17'] = new BarcodeSymbol('\x17', 23, new byte[] { 1, 2, 2, 2, 1, 1, 1, 1, 2, 1 });
            SymbolTable['\x18'] = new BarcodeSymbol('\x18', 24, new byte[] { 1, 1, 2, 1, 1, 2, 1, 1, 2, 2 });
            SymbolTable['\x19'] = new BarcodeSymbol('\x19', 25, new byte[] { 1, 2, 2, 1, 1, 2, 1, 1, 2, 1 });
            SymbolTable['\x1A'] = new BarcodeSymbol('\x1A', 26, new byte[] { 1, 1, 2, 2, 1, 2, 1, 1, 2, 1 });
            SymbolTable['\x1B'] = new BarcodeSymbol('\x1B', 27, new byte[] { 1, 1, 2, 1, 1, 1, 1, 2, 2, 2 });
            SymbolTable['\x1C'] = new BarcodeSymbol('\x1C', 28, new byte[] { 1, 2, 2, 1, 1, 1, 1, 2, 2, 1 });
            SymbolTable['\x1D'] = new BarcodeSymbol('\x1D', 29, new byte[] { 1, 1, 2, 2, 1, 1, 1, 2, 2, 1 });
            SymbolTable['\x1E'] = new BarcodeSymbol('\x1E', 30, new byte[] { 2, 1, 2, 1, 1, 2, 1, 2, 1, 1 });
            SymbolTable['\x1F'] = new BarcodeSymbol('\x1F', 31, new byte[] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 2 });
            SymbolTable[' '] = new BarcodeSymbol(' ', 32, new byte[] { 2, 1, 2, 2, 1, 1, 1, 1, 1, 2 });
            SymbolTable['!'] = new BarcodeSymbol('!', 33, new byte[] { 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 });
            SymbolTable['"'] = new BarcodeSymbol('"', 34, new byte[] { 2, 1, 2, 1, 1, 2, 1, 1, 1, 2 });
            SymbolTable['#'] = new BarcodeSymbol('#', 35, new byte[] { 2, 2, 2, 1, 1, 2, 1, 1, 1, 1 });
            SymbolTable['$'] = new BarcodeSymbol('$', 36, new byte[] { 2, 1, 2, 2, 1, 2, 1, 1, 1, 1 });
            SymbolTable['%'] = new BarcodeSymbol('%', 37, new byte[] { 2, 1, 2, 1, 1, 1, 1, 2, 1, 2 });
            SymbolTable['&'] = new BarcodeSymbol('&', 38, new byte[] { 2, 2, 2, 1, 1, 1, 1, 2, 1, 1 });
            SymbolTable['\''] = new BarcodeSymbol('\'', 39, new byte[] { 2, 1, 2, 2, 1, 1, 1, 2, 1, 1 });
            SymbolTable['('] = new BarcodeSymbol('(', 40, new byte[] { 1, 1, 1, 1, 2, 2, 1, 2, 2, 1 });
            SymbolTable[')'] = new BarcodeSymbol(')', 41, new byte[] { 1, 2, 1, 1, 2, 1, 1, 1, 2, 2 });
            SymbolTable['*'] = new BarcodeSymbol('*', 42, new byte[] { 1, 1, 1, 2, 2, 1, 1, 1, 2, 2 });
            SymbolTable['+'] = new BarcodeSymbol('+', 43, new byte[] { 1, 2, 1, 2, 2, 1, 1, 1, 2, 1 });
            SymbolTable[','] = new BarcodeSymbol(',', 44, new byte[] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 });
            SymbolTable['-'] = new BarcodeSymbol('-', 45, new byte[] { 1, 2, 1, 1, 2, 2, 1, 1, 2, 1 });
            SymbolTable['.'] = new BarcodeSymbol('.', 46, new byte[] { 1, 1, 1, 2, 2, 2, 1, 1, 2, 1 });
            SymbolTable['/'] = new BarcodeSymbol('/', 47, new byte[] { 1, 1, 1, 1, 2, 1, 1, 2, 2, 2 });
            SymbolTable['0'] = new BarcodeSymbol('0', 48, new byte[] { 1, 2, 1, 1, 2, 1, 1, 2, 2, 1 });
            SymbolTable['1'] = new BarcodeSymbol('1', 49, new byte[] { 1, 1, 1, 2, 2, 1, 1, 2, 2, 1 });
            SymbolTable['2'] = new BarcodeSymbol('2', 50, new byte[] { 2, 1, 1, 1, 2, 2, 1, 2, 1, 1 });
            SymbolTable['3'] = new BarcodeSymbol('3', 51, new byte[] { 2, 2, 1, 1, 2, 1, 1, 1, 1, 2 });
            SymbolTable['4'] = new BarcodeSymbol('4', 52, new byte[] { 2, 1, 1, 2, 2, 1, 1, 1, 1, 2 });
            SymbolTable['5'] = new BarcodeSymbol('5', 53, new byte[] { 2, 2, 1, 2, 2, 1, 1, 1, 1, 1 });
            SymbolTable['6'] = new BarcodeSymbol('6', 54, new byte[] { 2, 1, 1, 1, 2, 2, 1, 1, 1, 2 });
            SymbolTable['7'] = new BarcodeSymbol('7', 55, new byte[] { 2, 2, 1, 1, 2, 2, 1, 1, 1, 1 });
            SymbolTable['8'] = new BarcodeSymbol('8', 56, new byte[] { 2, 1, 1, 2, 2, 2, 1, 1, 1, 1 });
            SymbolTable['9'] = new BarcodeSymbol('9', 57, new byte[] { 2, 1, 1, 1, 2, 1, 1, 2, 1, 2 });
            SymbolTable[':'] = new BarcodeSymbol(':', 58, new byte[] { 2, 2, 1, 1, 2, 1, 1, 2, 1, 1 });
            SymbolTable[';'] = new BarcodeSymbol(';', 59, new byte[] { 2, 1, 1, 2, 2, 1, 1, 2, 1, 1 });
            SymbolTable['<'] = new BarcodeSymbol('<', 60, new byte[] { 1, 1, 2, 1, 2, 2, 1, 2, 1, 1 });
            SymbolTable['='] = new BarcodeSymbol('=', 61, new byte[] { 1, 2, 2, 1, 2, 1, 1, 1, 1, 2 });
            SymbolTable['>'] = new BarcodeSymbol('>', 62, new byte[] { 1, 1, 2, 2, 2, 1, 1, 1, 1, 2 });
            SymbolTable['?'] = new BarcodeSymbol('?', 63, new byte[] { 1, 2, 2, 2, 2, 1, 1, 1, 1, 1 });
            SymbolTable['@'] = new BarcodeSymbol('@', 64, new byte[] { 1, 1, 2, 1, 2, 2, 1, 1, 1, 2 });
            SymbolTable['A'] = new BarcodeSymbol('A', 65, new byte[] { 1, 2, 2, 1, 2, 2, 1, 1, 1, 1 });
            SymbolTable['B'] = new BarcodeSymbol('B', 66, new byte[] { 1, 1, 2, 2, 2, 2, 1, 1, 1, 1 });
            SymbolTable['C'] = new BarcodeSymbol('C', 67, new byte[] { 1, 1, 2, 1, 2, 1, 1, 2, 1, 2 });
            SymbolTable['D'] = new BarcodeSymbol('D', 68, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2, 1, 1 });
            SymbolTable['E'] = new BarcodeSymbol('E', 69, new byte[] { 1, 1, 2, 2, 2, 1, 1, 2, 1, 1 });
            SymbolTable['F'] = new BarcodeSymbol('F', 70, new byte[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 1 });
            SymbolTable['G'] = new BarcodeSymbol('G', 71, new byte[] { 1, 2, 1, 1, 1, 1, 2, 1, 2, 2 });
            SymbolTable['H'] = new BarcodeSymbol('H', 72, new byte[] { 1, 1, 1, 2, 1, 1, 2, 1, 2, 2 });
            SymbolTable['I'] = new BarcodeSymbol('I', 73, new byte[] { 1, 2, 1, 2, 1, 1, 2, 1, 2, 1 });
            SymbolTable['J'] = new BarcodeSymbol('J', 74, new byte[] { 1, 1, 1, 1, 1, 2, 2, 1, 2, 2 });
            SymbolTable['K'] = new BarcodeSymbol('K', 75, new byte[] { 1, 2, 1, 1, 1, 2, 2, 1, 2, 1 });
            SymbolTable['L'] = new BarcodeSymbol('L', 76, new byte[] { 1, 1, 1, 2, 1, 2, 2, 1, 2, 1 });
            SymbolTable['M'] = new BarcodeSymbol('M', 77, new byte[] { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2 });
            SymbolTable['N'] = new BarcodeSymbol('N', 78, new byte[] { 1, 2, 1, 1, 1, 1, 2, 2, 2, 1 });
            SymbolTable['O'] = new BarcodeSymbol('O', 79, new byte[] { 1, 1, 1, 2, 1, 1, 2, 2, 2, 1 });
            SymbolTable['P'] = new BarcodeSymbol('P', 80, new byte[] { 2, 1, 1, 1, 1, 2, 2, 2, 1, 1 });
            SymbolTable['Q'] = new BarcodeSymbol('Q', 81, new byte[] { 2, 2, 1, 1, 1, 1, 2, 1, 1, 2 });
            SymbolTable['R'] = new BarcodeSymbol('R', 82, new byte[] { 2, 1, 1, 2, 1, 1, 2, 1, 1, 2 });
            SymbolTable['S'] = new BarcodeSymbol('S', 83, new byte[] { 2, 2, 1, 2, 1, 1, 2, 1, 1, 1 });
            SymbolTable['T'] = new BarcodeSymbol('T', 84, new byte[] { 2, 1, 1, 1, 1, 2, 2, 1, 1, 2 });
            SymbolTable['U'] = new BarcodeSymbol('U', 85, new byte[] { 2, 2, 1, 1, 1, 2, 2, 1, 1, 1 });
            SymbolTable['V'] = new BarcodeSymbol('V', 86, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1, 1, 1 });
            SymbolTable['W'] = new BarcodeSymbol('W', 87, new byte[] { 2, 1, 1, 1, 1, 1, 2, 2, 1, 2 });
            SymbolTable['X'] = new BarcodeSymbol('X', 88, new byte[] { 2, 2, 1, 1, 1, 1, 2, 2, 1, 1 });
            SymbolTable['Y'] = new BarcodeSymbol('Y', 89, new byte[] { 2, 1, 1, 2, 1, 1, 2, 2, 1, 1 });
            SymbolTable['Z'] = new BarcodeSymbol('Z', 90, new byte[] { 1, 1, 2, 1, 1, 2, 2, 2, 1, 1 });
            SymbolTable['['] = new BarcodeSymbol('[', 91, new byte[] { 1, 2, 2, 1, 1, 1, 2, 1, 1, 2 });
            SymbolTable['\\'] = new BarcodeSymbol('\\', 92, new byte[] { 1, 1, 2, 2, 1, 1, 2, 1, 1, 2 });
            SymbolTable[']'] = new BarcodeSymbol(']', 93, new byte[] { 1, 2, 2, 2, 1, 1, 2, 1, 1, 1 });
            SymbolTable['^'] = new BarcodeSymbol('^', 94, new byte[] { 1, 1, 2, 1, 1, 2, 2, 1, 1, 2 });
            SymbolTable['_'] = new BarcodeSymbol('_', 95, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1, 1, 1 });
            SymbolTable['`'] = new BarcodeSymbol('`', 96, new byte[] { 1, 1, 2, 2, 1, 2, 2, 1, 1, 1 });
            SymbolTable['a'] = new BarcodeSymbol('a', 97, new byte[] { 1, 1, 2, 1, 1, 1, 2, 2, 1, 2 });
            SymbolTable['b'] = new BarcodeSymbol('b', 98, new byte[] { 1, 2, 2, 1, 1, 1, 2, 2, 1, 1 });
            SymbolTable['c'] = new BarcodeSymbol('c', 99, new byte[] { 1, 1, 2, 2, 1, 1, 2, 2, 1, 1 });
            // The start and stop entries have value 0 and width arrays of four and three elements,
            // unlike the ten elements used for every digit pair.
            SymbolTable['þ'] = new BarcodeSymbol('þ', 0, new byte[] { 1, 1, 1, 1 });
            SymbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new[] { (byte)2, (byte)1, (byte)1 });
        }

        /// <summary>
        /// Gets barcode symbols.
        /// </summary>
        /// <returns>Barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            // The start character is left out when startSymbol is '\x0' or when
            // showStartStopCharacters is false, which leaves an empty string. The next line
            // applies the same test to the stop character.
            string startPattern = startSymbol == '\x0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
            string stopPattern = stopSymbol == '\x0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);

            char[] checkSumChars = null;
            string checkSumPattern = "";
            // The null set just above is always replaced here. If GetCheckSumSymbols returns null,
            // checkSumPattern stays empty and only data is encoded.
            checkSumChars = GetCheckSumSymbols();
            if (checkSumChars != null)
            {
                // Checksum chars are appended in their returned order, so they follow data and
                // take part in the digit pairing like any other digit.
                for (int i = 0; i < checkSumChars.Length; i++)
                {
                    checkSumPattern += checkSumChars[i];
                }
            }

            // Checksum digits are joined to data before pairing, so they can share a pair with the
            // last data digit. For example, data "1234" with checksum "5" becomes "12345", is
            // padded to "012345", and gives the pair chars 1, 23 and 45 ('\x01', '\x17', '-')
            // between the start and stop characters.
            return startPattern + GetDataToEncode(data + checkSumPattern) + stopPattern;
        }

        /// <summary>
        /// Encodes given data string.
        /// </summary>
        /// <param name="originalData">Data to encode.</param>
        /// <returns>Encoded data string.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // The builder collects one char per digit pair. Its length is therefore half the
            // padded digit count.
            StringBuilder pattern = new StringBuilder();
            string data = originalData;

            // Pairing needs an even number of digits, so odd-length input gets a leading '0'. The
            // number's value does not change: "7" becomes "07" and maps to '\x07', and empty input
            // stays empty and yields an empty result.
            if (data.Length % 2 == 1)
            {
                data = '0' + data;
            }

            // i advances by two inside the body instead of in the loop header. Because the length
            // is even at this point, Substring(i, 2) never runs past the end.
            for (int i = 0; i < data.Length;)
            {
                // For two decimal digits, int.Parse gives 0 to 99, and the cast turns that into
                // the char with the same code, which is the SymbolTable key for the pair; "42"
                // becomes '*'. Text that is not a number makes int.Parse throw FormatException.
                char p = (char)int.Parse(data.Substring(i, 2));
                pattern.Append(p);
                i = i + 2;
            }

            // "012345" yields three chars, one for each of its three pairs.
            return pattern.ToString();
        }
    }
}
