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
            // The start and stop symbols must match the 'þ' and 'ÿ' keys added to valuesHeader
            // below, or those symbols will have no pattern.
            startSymbol = 'þ';
            stopSymbol = 'ÿ';
            allowedSymbols = "0123456789";

            // With no intercharacter gap, each pair pattern sits flush against the next one.
            intercharacterGapSize = 0;
            // A width of 2 in the tables below is a wide element, so the ratio scales it against
            // the narrow width of 1.
            wideToNarrowRatio = 3;

            // Keys '\x00' through 'c' are not the printable characters they look like. They are
            // the pair values 0 through 99 produced by GetDataToEncode, so a key's char code must
            // equal its second argument.
            valuesHeader['\x00'] = new DiskAttribute('\x00', 0, new byte[] { 1, 1, 1, 1, 2, 2, 2, 2, 1, 1 });
            valuesHeader['\x01'] = new DiskAttribute('\x01', 1, new byte[] { 1, 2, 1, 1, 2, 1, 2, 1, 1, 2 });
            valuesHeader['\x02'] = new DiskAttribute('\x02', 2, new byte[] { 1, 1, 1, 2, 2, 1, 2, 1, 1, 2 });
            valuesHeader['\x03'] = new DiskAttribute('\x03', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1, 1, 1 });
            valuesHeader['\x04'] = new DiskAttribute('\x04', 4, new byte[] { 1, 1, 1, 1, 2, 2, 2, 1, 1, 2 });
            valuesHeader['\x05'] = new DiskAttribute('\x05', 5, new byte[] { 1, 2, 1, 1, 2, 2, 2, 1, 1, 1 });
            valuesHeader['\x06'] = new DiskAttribute('\x06', 6, new byte[] { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 });
            valuesHeader['\x07'] = new DiskAttribute('\x07', 7, new byte[] { 1, 1, 1, 1, 2, 1, 2, 2, 1, 2 });
            valuesHeader['\x08'] = new DiskAttribute('\x08', 8, new byte[] { 1, 2, 1, 1, 2, 1, 2, 2, 1, 1 });
            valuesHeader['\x09'] = new DiskAttribute('\x09', 9, new byte[] { 1, 1, 1, 2, 2, 1, 2, 2, 1, 1 });
            valuesHeader['\x0A'] = new DiskAttribute('\x0A', 10, new byte[] { 2, 1, 1, 1, 1, 2, 1, 2, 2, 1 });
            valuesHeader['\x0B'] = new DiskAttribute('\x0B', 11, new byte[] { 2, 2, 1, 1, 1, 1, 1, 1, 2, 2 });
            valuesHeader['\x0C'] = new DiskAttribute('\x0C', 12, new byte[] { 2, 1, 1, 2, 1, 1, 1, 1, 2, 2 });
            valuesHeader['\x0D'] = new DiskAttribute('\x0D', 13, new byte[] { 2, 2, 1, 2, 1, 1, 1, 1, 2, 1 });
            valuesHeader['\x0E'] = new DiskAttribute('\x0E', 14, new byte[] { 2, 1, 1, 1, 1, 2, 1, 1, 2, 2 });
            valuesHeader['\x0F'] = new DiskAttribute('\x0F', 15, new byte[] { 2, 2, 1, 1, 1, 2, 1, 1, 2, 1 });
            valuesHeader['\x10'] = new DiskAttribute('\x10', 16, new byte[] { 2, 1, 1, 2, 1, 2, 1, 1, 2, 1 });
            valuesHeader['\x11'] = new DiskAttribute('\x11', 17, new byte[] { 2, 1, 1, 1, 1, 1, 1, 2, 2, 2 });
            valuesHeader['\x12'] = new DiskAttribute('\x12', 18, new byte[] { 2, 2, 1, 1, 1, 1, 1, 2, 2, 1 });
            valuesHeader['\x13'] = new DiskAttribute('\x13', 19, new byte[] { 2, 1, 1, 2, 1, 1, 1, 2, 2, 1 });
            valuesHeader['\x14'] = new DiskAttribute('\x14', 20, new byte[] { 1, 1, 2, 1, 1, 2, 1, 2, 2, 1 });
            valuesHeader['\x15'] = new DiskAttribute('\x15', 21, new byte[] { 1, 2, 2, 1, 1, 1, 1, 1, 2, 2 });
            valuesHeader['\x16'] = new DiskAttribute('\x16', 22, new byte[] { 1, 1, 2, 2, 1, 1, 1, 1, 2, 2 });
            valuesHeader['\x17'] = new DiskAttribute('\x17', 23, new byte[] { 1, 2, 2, 2, 1, 1, 1, 1, 2, 1 });
            valuesHeader['\x18'] = new DiskAttribute('\x18', 24, new byte[] { 1, 1, 2, 1, 1, 2, 1, 1, 2, 2 });
            valuesHeader['\x19'] = new DiskAttribute('\x19', 25, new byte[] { 1, 2, 2, 1, 1, 2, 1, 1, 2, 1 });
            valuesHeader['\x1A'] = new DiskAttribute('\x1A', 26, new byte[] { 1, 1, 2, 2, 1, 2, 1, 1, 2, 1 });
            valuesHeader['\x1B'] = new DiskAttribute('\x1B', 27, new byte[] { 1, 1, 2, 1, 1, 1, 1, 2, 2, 2 });
            valuesHeader['\x1C'] = new DiskAttribute('\x1C', 28, new byte[] { 1, 2, 2, 1, 1, 1, 1, 2, 2, 1 });
            valuesHeader['\x1D'] = new DiskAttribute('\x1D', 29, new byte[] { 1, 1, 2, 2, 1, 1, 1, 2, 2, 1 });
            valuesHeader['\x1E'] = new DiskAttribute('\x1E', 30, new byte[] { 2, 1, 2, 1, 1, 2, 1, 2, 1, 1 });
            valuesHeader['\x1F'] = new DiskAttribute('\x1F', 31, new byte[] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 2 });
            valuesHeader[' '] = new DiskAttribute(' ', 32, new byte[] { 2, 1, 2, 2, 1, 1, 1, 1, 1, 2 });
            valuesHeader['!'] = new DiskAttribute('!', 33, new byte[] { 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 });
            valuesHeader['"'] = new DiskAttribute('"', 34, new byte[] { 2, 1, 2, 1, 1, 2, 1, 1, 1, 2 });
            valuesHeader['#'] = new DiskAttribute('#', 35, new byte[] { 2, 2, 2, 1, 1, 2, 1, 1, 1, 1 });
            valuesHeader['$'] = new DiskAttribute('$', 36, new byte[] { 2, 1, 2, 2, 1, 2, 1, 1, 1, 1 });
            valuesHeader['%'] = new DiskAttribute('%', 37, new byte[] { 2, 1, 2, 1, 1, 1, 1, 2, 1, 2 });
            valuesHeader['&'] = new DiskAttribute('&', 38, new byte[] { 2, 2, 2, 1, 1, 1, 1, 2, 1, 1 });
            valuesHeader['\''] = new DiskAttribute('\'', 39, new byte[] { 2, 1, 2, 2, 1, 1, 1, 2, 1, 1 });
            valuesHeader['('] = new DiskAttribute('(', 40, new byte[] { 1, 1, 1, 1, 2, 2, 1, 2, 2, 1 });
            valuesHeader[')'] = new DiskAttribute(')', 41, new byte[] { 1, 2, 1, 1, 2, 1, 1, 1, 2, 2 });
            valuesHeader['*'] = new DiskAttribute('*', 42, new byte[] { 1, 1, 1, 2, 2, 1, 1, 1, 2, 2 });
            valuesHeader['+'] = new DiskAttribute('+', 43, new byte[] { 1, 2, 1, 2, 2, 1, 1, 1, 2, 1 });
            valuesHeader[','] = new DiskAttribute(',', 44, new byte[] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 });
            valuesHeader['-'] = new DiskAttribute('-', 45, new byte[] { 1, 2, 1, 1, 2, 2, 1, 1, 2, 1 });
            valuesHeader['.'] = new DiskAttribute('.', 46, new byte[] { 1, 1, 1, 2, 2, 2, 1, 1, 2, 1 });
            valuesHeader['/'] = new DiskAttribute('/', 47, new byte[] { 1, 1, 1, 1, 2, 1, 1, 2, 2, 2 });
            valuesHeader['0'] = new DiskAttribute('0', 48, new byte[] { 1, 2, 1, 1, 2, 1, 1, 2, 2, 1 });
            valuesHeader['1'] = new DiskAttribute('1', 49, new byte[] { 1, 1, 1, 2, 2, 1, 1, 2, 2, 1 });
            valuesHeader['2'] = new DiskAttribute('2', 50, new byte[] { 2, 1, 1, 1, 2, 2, 1, 2, 1, 1 });
            valuesHeader['3'] = new DiskAttribute('3', 51, new byte[] { 2, 2, 1, 1, 2, 1, 1, 1, 1, 2 });
            valuesHeader['4'] = new DiskAttribute('4', 52, new byte[] { 2, 1, 1, 2, 2, 1, 1, 1, 1, 2 });
            valuesHeader['5'] = new DiskAttribute('5', 53, new byte[] { 2, 2, 1, 2, 2, 1, 1, 1, 1, 1 });
            valuesHeader['6'] = new DiskAttribute('6', 54, new byte[] { 2, 1, 1, 1, 2, 2, 1, 1, 1, 2 });
            valuesHeader['7'] = new DiskAttribute('7', 55, new byte[] { 2, 2, 1, 1, 2, 2, 1, 1, 1, 1 });
            valuesHeader['8'] = new DiskAttribute('8', 56, new byte[] { 2, 1, 1, 2, 2, 2, 1, 1, 1, 1 });
            valuesHeader['9'] = new DiskAttribute('9', 57, new byte[] { 2, 1, 1, 1, 2, 1, 1, 2, 1, 2 });
            valuesHeader[':'] = new DiskAttribute(':', 58, new byte[] { 2, 2, 1, 1, 2, 1, 1, 2, 1, 1 });
            valuesHeader[';'] = new DiskAttribute(';', 59, new byte[] { 2, 1, 1, 2, 2, 1, 1, 2, 1, 1 });
            valuesHeader['<'] = new DiskAttribute('<', 60, new byte[] { 1, 1, 2, 1, 2, 2, 1, 2, 1, 1 });
            valuesHeader['='] = new DiskAttribute('=', 61, new byte[] { 1, 2, 2, 1, 2, 1, 1, 1, 1, 2 });
            valuesHeader['>'] = new DiskAttribute('>', 62, new byte[] { 1, 1, 2, 2, 2, 1, 1, 1, 1, 2 });
            valuesHeader['?'] = new DiskAttribute('?', 63, new byte[] { 1, 2, 2, 2, 2, 1, 1, 1, 1, 1 });
            valuesHeader['@'] = new DiskAttribute('@', 64, new byte[] { 1, 1, 2, 1, 2, 2, 1, 1, 1, 2 });
            valuesHeader['A'] = new DiskAttribute('A', 65, new byte[] { 1, 2, 2, 1, 2, 2, 1, 1, 1, 1 });
            valuesHeader['B'] = new DiskAttribute('B', 66, new byte[] { 1, 1, 2, 2, 2, 2, 1, 1, 1, 1 });
            valuesHeader['C'] = new DiskAttribute('C', 67, new byte[] { 1, 1, 2, 1, 2, 1, 1, 2, 1, 2 });
            valuesHeader['D'] = new DiskAttribute('D', 68, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2, 1, 1 });
            valuesHeader['E'] = new DiskAttribute('E', 69, new byte[] { 1, 1, 2, 2, 2, 1, 1, 2, 1, 1 });
            valuesHeader['F'] = new DiskAttribute('F', 70, new byte[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 1 });
            valuesHeader['G'] = new DiskAttribute('G', 71, new byte[] { 1, 2, 1, 1, 1, 1, 2, 1, 2, 2 });
            valuesHeader['H'] = new DiskAttribute('H', 72, new byte[] { 1, 1, 1, 2, 1, 1, 2, 1, 2, 2 });
            valuesHeader['I'] = new DiskAttribute('I', 73, new byte[] { 1, 2, 1, 2, 1, 1, 2, 1, 2, 1 });
            valuesHeader['J'] = new DiskAttribute('J', 74, new byte[] { 1, 1, 1, 1, 1, 2, 2, 1, 2, 2 });
            valuesHeader['K'] = new DiskAttribute('K', 75, new byte[] { 1, 2, 1, 1, 1, 2, 2, 1, 2, 1 });
            valuesHeader['L'] = new DiskAttribute('L', 76, new byte[] { 1, 1, 1, 2, 1, 2, 2, 1, 2, 1 });
            valuesHeader['M'] = new DiskAttribute('M', 77, new byte[] { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2 });
            valuesHeader['N'] = new DiskAttribute('N', 78, new byte[] { 1, 2, 1, 1, 1, 1, 2, 2, 2, 1 });
            valuesHeader['O'] = new DiskAttribute('O', 79, new byte[] { 1, 1, 1, 2, 1, 1, 2, 2, 2, 1 });
            valuesHeader['P'] = new DiskAttribute('P', 80, new byte[] { 2, 1, 1, 1, 1, 2, 2, 2, 1, 1 });
            valuesHeader['Q'] = new DiskAttribute('Q', 81, new byte[] { 2, 2, 1, 1, 1, 1, 2, 1, 1, 2 });
            valuesHeader['R'] = new DiskAttribute('R', 82, new byte[] { 2, 1, 1, 2, 1, 1, 2, 1, 1, 2 });
            valuesHeader['S'] = new DiskAttribute('S', 83, new byte[] { 2, 2, 1, 2, 1, 1, 2, 1, 1, 1 });
            valuesHeader['T'] = new DiskAttribute('T', 84, new byte[] { 2, 1, 1, 1, 1, 2, 2, 1, 1, 2 });
            valuesHeader['U'] = new DiskAttribute('U', 85, new byte[] { 2, 2, 1, 1, 1, 2, 2, 1, 1, 1 });
            valuesHeader['V'] = new DiskAttribute('V', 86, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1, 1, 1 });
            valuesHeader['W'] = new DiskAttribute('W', 87, new byte[] { 2, 1, 1, 1, 1, 1, 2, 2, 1, 2 });
            valuesHeader['X'] = new DiskAttribute('X', 88, new byte[] { 2, 2, 1, 1, 1, 1, 2, 2, 1, 1 });
            valuesHeader['Y'] = new DiskAttribute('Y', 89, new byte[] { 2, 1, 1, 2, 1, 1, 2, 2, 1, 1 });
            valuesHeader['Z'] = new DiskAttribute('Z', 90, new byte[] { 1, 1, 2, 1, 1, 2, 2, 2, 1, 1 });
            valuesHeader['['] = new DiskAttribute('[', 91, new byte[] { 1, 2, 2, 1, 1, 1, 2, 1, 1, 2 });
            valuesHeader['\\'] = new DiskAttribute('\\', 92, new byte[] { 1, 1, 2, 2, 1, 1, 2, 1, 1, 2 });
            valuesHeader[']'] = new DiskAttribute(']', 93, new byte[] { 1, 2, 2, 2, 1, 1, 2, 1, 1, 1 });
            valuesHeader['^'] = new DiskAttribute('^', 94, new byte[] { 1, 1, 2, 1, 1, 2, 2, 1, 1, 2 });
            valuesHeader['_'] = new DiskAttribute('_', 95, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1, 1, 1 });
            valuesHeader['`'] = new DiskAttribute('`', 96, new byte[] { 1, 1, 2, 2, 1, 2, 2, 1, 1, 1 });
            valuesHeader['a'] = new DiskAttribute('a', 97, new byte[] { 1, 1, 2, 1, 1, 1, 2, 2, 1, 2 });
            valuesHeader['b'] = new DiskAttribute('b', 98, new byte[] { 1, 2, 2, 1, 1, 1, 2, 2, 1, 1 });
            valuesHeader['c'] = new DiskAttribute('c', 99, new byte[] { 1, 1, 2, 2, 1, 1, 2, 2, 1, 1 });
            // The start and stop keys 'þ' and 'ÿ' lie above 99, so they can never collide with an
            // encoded digit pair. Their patterns are shorter than the ten-element pair patterns.
            valuesHeader['þ'] = new DiskAttribute('þ', 0, new byte[] { 1, 1, 1, 1 });
            valuesHeader['ÿ'] = new DiskAttribute('ÿ', 0, new[] { (byte)2, (byte)1, (byte)1 });
        }

        /// <summary>
        /// Gets barcode symbols.
        /// </summary>
        /// <returns>Barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            // A start symbol of '\x0' means none, and hiding start/stop characters also drops the
            // symbol. In either case the prefix is empty.
            string startPattern = startSymbol == '\x0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
            string stopPattern = stopSymbol == '\x0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);

            char[] checkSumChars = null;
            string checkSumPattern = "";
            // When GetCheckSumSymbols returns null, no check digits are added. Any check digits
            // are appended to the data before pairing, so they also count toward the even-length
            // padding.
            checkSumChars = GetCheckSumSymbols();
            if (checkSumChars != null)
            {
                for (int i = 0; i < checkSumChars.Length; i++)
                {
                    checkSumPattern += checkSumChars[i];
                }
            }

            // Only the data is pair-encoded. The start and stop symbols are used directly as
            // valuesHeader keys.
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
            string data = originalData;

            // Interleaved 2 of 5 packs two digits per symbol, so an odd-length input gets a
            // leading zero to make the count even. For example "123" becomes "0123" and encodes as
            // the pairs 01 and 23.
            if (data.Length % 2 == 1)
            {
                data = '0' + data;
            }

            // Each pair of decimal digits becomes one char whose code is the pair's value, from 0
            // through 99. That char is the key into valuesHeader, so "07" maps to '\x07' and "48"
            // maps to '0'.
            for (int i = 0; i < data.Length;)
            {
                // int.Parse accepts only digit pairs here, so non-digit input throws. That is why
                // allowedSymbols is limited to the ten digits.
                char p = (char)int.Parse(data.Substring(i, 2));
                pattern.Append(p);
                // The step is 2 because the length was made even above, so Substring(i, 2) never
                // runs past the end.
                i = i + 2;
            }

            return pattern.ToString();
        }
    }
}
