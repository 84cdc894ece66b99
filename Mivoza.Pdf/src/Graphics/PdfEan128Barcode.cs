/*
 * Produces an EAN/UCC-128 barcode on top of the Code 128 implementation. Initialize installs a
 * symbol table in which each character has a numeric value and a width pattern, together with
 * extended characters '\xF0'–'\xF6' and the start and stop entries. Encoding places '\xF0' and the
 * application identifier in front of the data. GetBarcodeSymbols assembles the full symbol string
 * as start, '\xF0', identifier, data, first checksum character and stop. GetBarcodeText shows the
 * identifier in parentheses, followed by the data and, optionally, the checksum.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents EAN/UCC-128 barcode.
    /// </summary>
    public class PdfEan128Barcode : PdfCode128Barcode
    {

        /// <summary>
        /// Initializes a new instance of the PdfEan128Barcode class.
        /// </summary>
        public PdfEan128Barcode()
        {
            // This assignment runs after the base constructor finishes, so it overrides any
            // isMixedBarcode value the base set.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Initializes a new instance of the PdfEan128Barcode class with the specified data
        /// to encode.
        /// </summary>
        /// <param name="data">
        /// Data to encode as a barcode.
        /// </param>
        public PdfEan128Barcode(string data) : base(data)
        {
            // As in the parameterless constructor, this runs after base(data), so the data-taking
            // path also ends with isMixedBarcode false.
            isMixedBarcode = false;
        }

        /// <summary>
        /// Backing field for ApplicationIdentifier; it is null until set. In C# string
        /// concatenation a null behaves as an empty string, so an unset identifier adds nothing to
        /// the encoded data and shows as "()" in the text.
        /// </summary>
        string nameToken;
        /// <summary>
        /// Gets or sets application identifier.
        /// </summary>
        public string ApplicationIdentifier
        {
            get { return nameToken; }
            // The value is stored exactly as given, with no check against allowedSymbols at this
            // point.
            set
            {
                nameToken = value;
            }
        }

        protected override void Initialize()
        {
            // The base table is set up first; the entries below overwrite it key by key, and keys
            // not reassigned here keep their base values.
            base.Initialize();

            // EAN128 barcode allowed symbols.
            startSymbol = '\xFD';

            // The verbatim string writes the double quote as "". After code 127 it adds
            // '\xF0'–'\xF4', so those extended characters count as accepted, while '\xF5', '\xF6',
            // '\xFD' and '\xFF' appear only in the table.
            allowedSymbols = @" !""#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\]^_`abcdefghijklmnopqrstuvwxyz{|}~" + (char)127 + '\xF0' + '\xF1' + '\xF2' + '\xF3' + '\xF4';

            // For the printable characters, the value is the character code minus 32; for example
            // 'A' (65) gets 33 and code 127 gets 95. Each of these entries carries six widths.
            SymbolTable[' '] = new BarcodeSymbol(' ', 00, new byte[] { 2, 1, 2, 2, 2, 2 });
            SymbolTable['!'] = new BarcodeSymbol('!', 01, new byte[] { 2, 2, 2, 1, 2, 2 });
            SymbolTable['"'] = new BarcodeSymbol('"', 02, new byte[] { 2, 2, 2, 2, 2, 1 });
            SymbolTable['#'] = new BarcodeSymbol('#', 03, new byte[] { 1, 2, 1, 2, 2, 3 });
            SymbolTable['$'] = new BarcodeSymbol('$', 04, new byte[] { 1, 2, 1, 3, 2, 2 });
            SymbolTable['%'] = new BarcodeSymbol('%', 05, new byte[] { 1, 3, 1, 2, 2, 2 });
            SymbolTable['&'] = new BarcodeSymbol('&', 06, new byte[] { 1, 2, 2, 2, 1, 3 });
            SymbolTable['\''] = new BarcodeSymbol('\'', 07, new byte[] { 1, 2, 2, 3, 1, 2 });
            SymbolTable['('] = new BarcodeSymbol('(', 08, new byte[] { 1, 3, 2, 2, 1, 2 });
            SymbolTable[')'] = new BarcodeSymbol(')', 09, new byte[] { 2, 2, 1, 2, 1, 3 });
            SymbolTable['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
            SymbolTable['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
            SymbolTable[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
            SymbolTable['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
            SymbolTable['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
            SymbolTable['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
            SymbolTable['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
            SymbolTable['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
            SymbolTable['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
            SymbolTable['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
            SymbolTable['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
            SymbolTable['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
            SymbolTable['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
            SymbolTable['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
            SymbolTable['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
            SymbolTable['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
            SymbolTable[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
            SymbolTable[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
            SymbolTable['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
            SymbolTable['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
            SymbolTable['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
            SymbolTable['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
            SymbolTable['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
            SymbolTable['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
            SymbolTable['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
            SymbolTable['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
            SymbolTable['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
            SymbolTable['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
            SymbolTable['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
            SymbolTable['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
            SymbolTable['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
            SymbolTable['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
            SymbolTable['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
            SymbolTable['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
            SymbolTable['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
            SymbolTable['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
            SymbolTable['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
            SymbolTable['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
            SymbolTable['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
            SymbolTable['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
            SymbolTable['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
            SymbolTable['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
            SymbolTable['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
            SymbolTable['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
            SymbolTable['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
            SymbolTable['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
            SymbolTable['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
            SymbolTable['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
            SymbolTable['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
            SymbolTable['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
            SymbolTable['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
            SymbolTable[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
            SymbolTable['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
            SymbolTable['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
            SymbolTable['`'] = new BarcodeSymbol('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
            SymbolTable['a'] = new BarcodeSymbol('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
            SymbolTable['b'] = new BarcodeSymbol('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
            SymbolTable['c'] = new BarcodeSymbol('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
            SymbolTable['d'] = new BarcodeSymbol('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
            SymbolTable['e'] = new BarcodeSymbol('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
            SymbolTable['f'] = new BarcodeSymbol('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
            SymbolTable['g'] = new BarcodeSymbol('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
            SymbolTable['h'] = new BarcodeSymbol('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
            SymbolTable['i'] = new BarcodeSymbol('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
            SymbolTable['j'] = new BarcodeSymbol('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
            SymbolTable['k'] = new BarcodeSymbol('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
            SymbolTable['l'] = new BarcodeSymbol('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
            SymbolTable['m'] = new BarcodeSymbol('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
            SymbolTable['n'] = new BarcodeSymbol('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
            SymbolTable['o'] = new BarcodeSymbol('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
            SymbolTable['p'] = new BarcodeSymbol('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
            SymbolTable['q'] = new BarcodeSymbol('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
            SymbolTable['r'] = new BarcodeSymbol('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
            SymbolTable['s'] = new BarcodeSymbol('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
            SymbolTable['t'] = new BarcodeSymbol('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
            SymbolTable['u'] = new BarcodeSymbol('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
            SymbolTable['v'] = new BarcodeSymbol('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
            SymbolTable['w'] = new BarcodeSymbol('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
            SymbolTable['x'] = new BarcodeSymbol('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
            SymbolTable['y'] = new BarcodeSymbol('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
            SymbolTable['z'] = new BarcodeSymbol('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
            SymbolTable['{'] = new BarcodeSymbol('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
            SymbolTable['|'] = new BarcodeSymbol('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
            SymbolTable['}'] = new BarcodeSymbol('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
            SymbolTable['~'] = new BarcodeSymbol('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
            SymbolTable['\u007F'] = new BarcodeSymbol('\u007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
            // The extended characters get values above 95 that do not follow character order; for
            // example '\xF0' is 102 and '\xF1' is 97.
            SymbolTable['\xF0'] = new BarcodeSymbol('\xF0', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
            SymbolTable['\xF1'] = new BarcodeSymbol('\xF1', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
            SymbolTable['\xF2'] = new BarcodeSymbol('\xF2', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
            SymbolTable['\xF3'] = new BarcodeSymbol('\xF3', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
            SymbolTable['\xF4'] = new BarcodeSymbol('\xF4', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
            SymbolTable['\xF5'] = new BarcodeSymbol('\xF5', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
            SymbolTable['\xF6'] = new BarcodeSymbol('\xF6', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
            // '\xFD' is the start character assigned above, with value 104.
            SymbolTable['\xFD'] = new BarcodeSymbol('\xFD', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
            // This entry has value -1 and seven widths instead of six, so it does not fit the
            // value pattern of the other characters.
            SymbolTable['\xFF'] = new BarcodeSymbol('\xFF', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
        }

        protected override string GetDataToEncode(string originalData)
        {
            // The '\xF0' prefix and the identifier always go in front of the data. For example,
            // identifier "01" with data "123" gives '\xF0' followed by "01123".
            return "\xF0" + nameToken + originalData;
        }

        protected override string GetBarcodeText()
        {
            // The checksum text stays empty unless showCheckSum is set and GetCheckSumSymbols
            // returns an array.
            string checkSumValue = "";

            if (showCheckSum)
            {
                // Only the first checksum character is used; any further elements of the array are
                // ignored.
                char[] checkSumChars = GetCheckSumSymbols();
                if (checkSumChars != null) // it will be shown.
                    checkSumValue = new string(checkSumChars[0], 1);
            }
            // Builds the human-readable line. For example, identifier "01", data "123" and no
            // checksum give "(01)123"; with an unset identifier the result starts with "()".
            return "(" + nameToken + ")" + data + checkSumValue;
        }

        /// <summary>
        /// Assembles the symbol string to be drawn; the checksum goes into the data before
        /// GetDataToEncode adds the prefix. For example, identifier "01" and data "123" with
        /// checksum c give start, '\xF0', "01", "123", c, stop.
        /// </summary>
        protected override string GetBarcodeSymbols()
        {
            // The local variables hide the fields of the same names, so the fields are read
            // through this. A start or stop value of (char)0, or showStartStopCharacters being
            // false, turns that end into an empty string.
            string startSymbol = (this.startSymbol == (char)0) || !showStartStopCharacters ? "" : new string(this.startSymbol, 1);
            string stopSymbol = ((this.stopSymbol == (char)0) || !showStartStopCharacters) ? "" : new string(this.stopSymbol, 1);
            // Index 0 is read directly, so GetCheckSumSymbols must return at least one character
            // here.
            string checkSumValue = new string(GetCheckSumSymbols()[0], 1);
            // Appending the checksum before calling GetDataToEncode places it after the identifier
            // and data, not in front of the '\xF0' prefix.
            return startSymbol + GetDataToEncode(data + checkSumValue) + stopSymbol;
        }
    }
}
