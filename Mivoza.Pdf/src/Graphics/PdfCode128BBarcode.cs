#if !(WINDOWS_UWP || WINDOWS_UWP_XBOX)
#endif
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    // Summary:
    //     Represents Code-128 B barcode symbology.
    public class PdfCode128BBarcode : PdfCode128Barcode
    {
        #region Private Const

        internal const char C = 'ü';

        internal const char A = 'ú';

        internal const char B = 'ô';

        #endregion

        #region Constructors

        // Summary:
        //     Initializes a new instance of the Mivoza.Pdf.Graphics.PdfCode128BBarcode class.
        public PdfCode128BBarcode()
        { 
            isMixedBarcode = false;
        }
        //
        // Summary:
        //     Initializes a new instance of the Mivoza.Pdf.Graphics.PdfCode128BBarcode class.
        //
        // Parameters:
        //   data:
        //     Barcode data.
        public PdfCode128BBarcode(string data)
            : base(data)
        {
            isMixedBarcode = false;
        }
        #endregion

        #region Internal Methods

        protected override void Initialize()
        {
            base.Initialize();

            startSymbol = 'ý';

            allowedSymbols =    " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x7fðñòóô";

            SymbolTable[' '] = new BarcodeSymbol(' ', 0, 2, 1, 2, 2, 2, 2);
            SymbolTable['!'] = new BarcodeSymbol('!', 1, 2, 2, 2, 1, 2, 2);
            SymbolTable['"'] = new BarcodeSymbol('"', 2, 2, 2, 2, 2, 2, 1);
            SymbolTable['#'] = new BarcodeSymbol('#', 3, 1, 2, 1, 2, 2, 3);
            SymbolTable['$'] = new BarcodeSymbol('$', 4, 1, 2, 1, 3, 2, 2);
            SymbolTable['%'] = new BarcodeSymbol('%', 5, 1, 3, 1, 2, 2, 2);
            SymbolTable['&'] = new BarcodeSymbol('&', 6, 1, 2, 2, 2, 1, 3);
            SymbolTable['\''] = new BarcodeSymbol('\'', 7, 1, 2, 2, 3, 1, 2);
            SymbolTable['('] = new BarcodeSymbol('(', 8, 1, 3, 2, 2, 1, 2);
            SymbolTable[')'] = new BarcodeSymbol(')', 9, 2, 2, 1, 2, 1, 3);
            SymbolTable['*'] = new BarcodeSymbol('*', 10, 2, 2, 1, 3, 1, 2);
            SymbolTable['+'] = new BarcodeSymbol('+', 11, 2, 3, 1, 2, 1, 2);
            SymbolTable[','] = new BarcodeSymbol(',', 12, 1, 1, 2, 2, 3, 2);
            SymbolTable['-'] = new BarcodeSymbol('-', 13, 1, 2, 2, 1, 3, 2);
            SymbolTable['.'] = new BarcodeSymbol('.', 14, 1, 2, 2, 2, 3, 1);
            SymbolTable['/'] = new BarcodeSymbol('/', 15, 1, 1, 3, 2, 2, 2);
            SymbolTable['0'] = new BarcodeSymbol('0', 16, 1, 2, 3, 1, 2, 2);
            SymbolTable['1'] = new BarcodeSymbol('1', 17, 1, 2, 3, 2, 2, 1);
            SymbolTable['2'] = new BarcodeSymbol('2', 18, 2, 2, 3, 2, 1, 1);
            SymbolTable['3'] = new BarcodeSymbol('3', 19, 2, 2, 1, 1, 3, 2);
            SymbolTable['4'] = new BarcodeSymbol('4', 20, 2, 2, 1, 2, 3, 1);
            SymbolTable['5'] = new BarcodeSymbol('5', 21, 2, 1, 3, 2, 1, 2);
            SymbolTable['6'] = new BarcodeSymbol('6', 22, 2, 2, 3, 1, 1, 2);
            SymbolTable['7'] = new BarcodeSymbol('7', 23, 3, 1, 2, 1, 3, 1);
            SymbolTable['8'] = new BarcodeSymbol('8', 24, 3, 1, 1, 2, 2, 2);
            SymbolTable['9'] = new BarcodeSymbol('9', 25, 3, 2, 1, 1, 2, 2);
            SymbolTable[':'] = new BarcodeSymbol(':', 26, 3, 2, 1, 2, 2, 1);
            SymbolTable[';'] = new BarcodeSymbol(';', 27, 3, 1, 2, 2, 1, 2);
            SymbolTable['<'] = new BarcodeSymbol('<', 28, 3, 2, 2, 1, 1, 2);
            SymbolTable['='] = new BarcodeSymbol('=', 29, 3, 2, 2, 2, 1, 1);
            SymbolTable['>'] = new BarcodeSymbol('>', 30, 2, 1, 2, 1, 2, 3);
            SymbolTable['?'] = new BarcodeSymbol('?', 31, 2, 1, 2, 3, 2, 1);
            SymbolTable['@'] = new BarcodeSymbol('@', 32, 2, 3, 2, 1, 2, 1);
            SymbolTable['A'] = new BarcodeSymbol('A', 33, 1, 1, 1, 3, 2, 3);
            SymbolTable['B'] = new BarcodeSymbol('B', 34, 1, 3, 1, 1, 2, 3);
            SymbolTable['C'] = new BarcodeSymbol('C', 35, 1, 3, 1, 3, 2, 1);
            SymbolTable['D'] = new BarcodeSymbol('D', 36, 1, 1, 2, 3, 1, 3);
            SymbolTable['E'] = new BarcodeSymbol('E', 37, 1, 3, 2, 1, 1, 3);
            SymbolTable['F'] = new BarcodeSymbol('F', 38, 1, 3, 2, 3, 1, 1);
            SymbolTable['G'] = new BarcodeSymbol('G', 39, 2, 1, 1, 3, 1, 3);
            SymbolTable['H'] = new BarcodeSymbol('H', 40, 2, 3, 1, 1, 1, 3);
            SymbolTable['I'] = new BarcodeSymbol('I', 41, 2, 3, 1, 3, 1, 1);
            SymbolTable['J'] = new BarcodeSymbol('J', 42, 1, 1, 2, 1, 3, 3);
            SymbolTable['K'] = new BarcodeSymbol('K', 43, 1, 1, 2, 3, 3, 1);
            SymbolTable['L'] = new BarcodeSymbol('L', 44, 1, 3, 2, 1, 3, 1);
            SymbolTable['M'] = new BarcodeSymbol('M', 45, 1, 1, 3, 1, 2, 3);
            SymbolTable['N'] = new BarcodeSymbol('N', 46, 1, 1, 3, 3, 2, 1);
            SymbolTable['O'] = new BarcodeSymbol('O', 47, 1, 3, 3, 1, 2, 1);
            SymbolTable['P'] = new BarcodeSymbol('P', 48, 3, 1, 3, 1, 2, 1);
            SymbolTable['Q'] = new BarcodeSymbol('Q', 49, 2, 1, 1, 3, 3, 1);
            SymbolTable['R'] = new BarcodeSymbol('R', 50, 2, 3, 1, 1, 3, 1);
            SymbolTable['S'] = new BarcodeSymbol('S', 51, 2, 1, 3, 1, 1, 3);
            SymbolTable['T'] = new BarcodeSymbol('T', 52, 2, 1, 3, 3, 1, 1);
            SymbolTable['U'] = new BarcodeSymbol('U', 53, 2, 1, 3, 1, 3, 1);
            SymbolTable['V'] = new BarcodeSymbol('V', 54, 3, 1, 1, 1, 2, 3);
            SymbolTable['W'] = new BarcodeSymbol('W', 55, 3, 1, 1, 3, 2, 1);
            SymbolTable['X'] = new BarcodeSymbol('X', 56, 3, 3, 1, 1, 2, 1);
            SymbolTable['Y'] = new BarcodeSymbol('Y', 57, 3, 1, 2, 1, 1, 3);
            SymbolTable['Z'] = new BarcodeSymbol('Z', 58, 3, 1, 2, 3, 1, 1);
            SymbolTable['['] = new BarcodeSymbol('[', 59, 3, 3, 2, 1, 1, 1);
            SymbolTable['\\'] = new BarcodeSymbol('\\', 60, 3, 1, 4, 1, 1, 1);
            SymbolTable[']'] = new BarcodeSymbol(']', 61, 2, 2, 1, 4, 1, 1);
            SymbolTable['^'] = new BarcodeSymbol('^', 62, 4, 3, 1, 1, 1, 1);
            SymbolTable['_'] = new BarcodeSymbol('_', 63, 1, 1, 1, 2, 2, 4);
            SymbolTable['`'] = new BarcodeSymbol('`', 64, 1, 1, 1, 4, 2, 2);
            SymbolTable['a'] = new BarcodeSymbol('a', 65, 1, 2, 1, 1, 2, 4);
            SymbolTable['b'] = new BarcodeSymbol('b', 66, 1, 2, 1, 4, 2, 1);
            SymbolTable['c'] = new BarcodeSymbol('c', 67, 1, 4, 1, 1, 2, 2);
            SymbolTable['d'] = new BarcodeSymbol('d', 68, 1, 4, 1, 2, 2, 1);
            SymbolTable['e'] = new BarcodeSymbol('e', 69, 1, 1, 2, 2, 1, 4);
            SymbolTable['f'] = new BarcodeSymbol('f', 70, 1, 1, 2, 4, 1, 2);
            SymbolTable['g'] = new BarcodeSymbol('g', 71, 1, 2, 2, 1, 1, 4);
            SymbolTable['h'] = new BarcodeSymbol('h', 72, 1, 2, 2, 4, 1, 1);
            SymbolTable['i'] = new BarcodeSymbol('i', 73, 1, 4, 2, 1, 1, 2);
            SymbolTable['j'] = new BarcodeSymbol('j', 74, 1, 4, 2, 2, 1, 1);
            SymbolTable['k'] = new BarcodeSymbol('k', 75, 2, 4, 1, 2, 1, 1);
            SymbolTable['l'] = new BarcodeSymbol('l', 76, 2, 2, 1, 1, 1, 4);
            SymbolTable['m'] = new BarcodeSymbol('m', 77, 4, 1, 3, 1, 1, 1);
            SymbolTable['n'] = new BarcodeSymbol('n', 78, 2, 4, 1, 1, 1, 2);
            SymbolTable['o'] = new BarcodeSymbol('o', 79, 1, 3, 4, 1, 1, 1);
            SymbolTable['p'] = new BarcodeSymbol('p', 80, 1, 1, 1, 2, 4, 2);
            SymbolTable['q'] = new BarcodeSymbol('q', 81, 1, 2, 1, 1, 4, 2);
            SymbolTable['r'] = new BarcodeSymbol('r', 82, 1, 2, 1, 2, 4, 1);
            SymbolTable['s'] = new BarcodeSymbol('s', 83, 1, 1, 4, 2, 1, 2);
            SymbolTable['t'] = new BarcodeSymbol('t', 84, 1, 2, 4, 1, 1, 2);
            SymbolTable['u'] = new BarcodeSymbol('u', 85, 1, 2, 4, 2, 1, 1);
            SymbolTable['v'] = new BarcodeSymbol('v', 86, 4, 1, 1, 2, 1, 2);
            SymbolTable['w'] = new BarcodeSymbol('w', 87, 4, 2, 1, 1, 1, 2);
            SymbolTable['x'] = new BarcodeSymbol('x', 88, 4, 2, 1, 2, 1, 1);
            SymbolTable['y'] = new BarcodeSymbol('y', 89, 2, 1, 2, 1, 4, 1);
            SymbolTable['z'] = new BarcodeSymbol('z', 90, 2, 1, 4, 1, 2, 1);
            SymbolTable['{'] = new BarcodeSymbol('{', 91, 4, 1, 2, 1, 2, 1);
            SymbolTable['|'] = new BarcodeSymbol('|', 92, 1, 1, 1, 1, 4, 3);
            SymbolTable['}'] = new BarcodeSymbol('}', 93, 1, 1, 1, 3, 4, 1);
            SymbolTable['~'] = new BarcodeSymbol('~', 94, 1, 3, 1, 1, 4, 1);
            SymbolTable['\x7f'] = new BarcodeSymbol('\x7f', 95, 1, 1, 4, 1, 1, 3);
            SymbolTable['ð'] = new BarcodeSymbol('ð', 98 + 4, 4, 1, 1, 1, 3, 1);
            SymbolTable['ñ'] = new BarcodeSymbol('ñ', 93 + 4, 4, 1, 1, 1, 1, 3);
            SymbolTable['ò'] = new BarcodeSymbol('ò', 92 + 4, 1, 1, 4, 3, 1, 1);
            SymbolTable['ó'] = new BarcodeSymbol('ó', 96 + 4, 1, 1, 4, 1, 3, 1);
            SymbolTable['ô'] = new BarcodeSymbol('ô', 94 + 4, 4, 1, 1, 3, 1, 1);
            SymbolTable['ü'] = new BarcodeSymbol('ü', 95 + 4, 1, 1, 3, 1, 4, 1);
            SymbolTable['ú'] = new BarcodeSymbol('ú', 97 + 4, 3, 1, 1, 1, 4, 1);
            SymbolTable['ý'] = new BarcodeSymbol('ý', 100 + 4, 2, 1, 1, 2, 1, 4);
            SymbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0 - 1, 2, 3, 3, 1, 1, 1, 2);
        }

        protected override string GetDataToEncode(string originalData)
        {
            return originalData;
        }
        #endregion

    }
}
