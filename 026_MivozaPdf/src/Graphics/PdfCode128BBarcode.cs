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

            valuesHeader[' '] = new DiskAttribute(' ', 0, 2, 1, 2, 2, 2, 2);
            valuesHeader['!'] = new DiskAttribute('!', 1, 2, 2, 2, 1, 2, 2);
            valuesHeader['"'] = new DiskAttribute('"', 2, 2, 2, 2, 2, 2, 1);
            valuesHeader['#'] = new DiskAttribute('#', 3, 1, 2, 1, 2, 2, 3);
            valuesHeader['$'] = new DiskAttribute('$', 4, 1, 2, 1, 3, 2, 2);
            valuesHeader['%'] = new DiskAttribute('%', 5, 1, 3, 1, 2, 2, 2);
            valuesHeader['&'] = new DiskAttribute('&', 6, 1, 2, 2, 2, 1, 3);
            valuesHeader['\''] = new DiskAttribute('\'', 7, 1, 2, 2, 3, 1, 2);
            valuesHeader['('] = new DiskAttribute('(', 8, 1, 3, 2, 2, 1, 2);
            valuesHeader[')'] = new DiskAttribute(')', 9, 2, 2, 1, 2, 1, 3);
            valuesHeader['*'] = new DiskAttribute('*', 10, 2, 2, 1, 3, 1, 2);
            valuesHeader['+'] = new DiskAttribute('+', 11, 2, 3, 1, 2, 1, 2);
            valuesHeader[','] = new DiskAttribute(',', 12, 1, 1, 2, 2, 3, 2);
            valuesHeader['-'] = new DiskAttribute('-', 13, 1, 2, 2, 1, 3, 2);
            valuesHeader['.'] = new DiskAttribute('.', 14, 1, 2, 2, 2, 3, 1);
            valuesHeader['/'] = new DiskAttribute('/', 15, 1, 1, 3, 2, 2, 2);
            valuesHeader['0'] = new DiskAttribute('0', 16, 1, 2, 3, 1, 2, 2);
            valuesHeader['1'] = new DiskAttribute('1', 17, 1, 2, 3, 2, 2, 1);
            valuesHeader['2'] = new DiskAttribute('2', 18, 2, 2, 3, 2, 1, 1);
            valuesHeader['3'] = new DiskAttribute('3', 19, 2, 2, 1, 1, 3, 2);
            valuesHeader['4'] = new DiskAttribute('4', 20, 2, 2, 1, 2, 3, 1);
            valuesHeader['5'] = new DiskAttribute('5', 21, 2, 1, 3, 2, 1, 2);
            valuesHeader['6'] = new DiskAttribute('6', 22, 2, 2, 3, 1, 1, 2);
            valuesHeader['7'] = new DiskAttribute('7', 23, 3, 1, 2, 1, 3, 1);
            valuesHeader['8'] = new DiskAttribute('8', 24, 3, 1, 1, 2, 2, 2);
            valuesHeader['9'] = new DiskAttribute('9', 25, 3, 2, 1, 1, 2, 2);
            valuesHeader[':'] = new DiskAttribute(':', 26, 3, 2, 1, 2, 2, 1);
            valuesHeader[';'] = new DiskAttribute(';', 27, 3, 1, 2, 2, 1, 2);
            valuesHeader['<'] = new DiskAttribute('<', 28, 3, 2, 2, 1, 1, 2);
            valuesHeader['='] = new DiskAttribute('=', 29, 3, 2, 2, 2, 1, 1);
            valuesHeader['>'] = new DiskAttribute('>', 30, 2, 1, 2, 1, 2, 3);
            valuesHeader['?'] = new DiskAttribute('?', 31, 2, 1, 2, 3, 2, 1);
            valuesHeader['@'] = new DiskAttribute('@', 32, 2, 3, 2, 1, 2, 1);
            valuesHeader['A'] = new DiskAttribute('A', 33, 1, 1, 1, 3, 2, 3);
            valuesHeader['B'] = new DiskAttribute('B', 34, 1, 3, 1, 1, 2, 3);
            valuesHeader['C'] = new DiskAttribute('C', 35, 1, 3, 1, 3, 2, 1);
            valuesHeader['D'] = new DiskAttribute('D', 36, 1, 1, 2, 3, 1, 3);
            valuesHeader['E'] = new DiskAttribute('E', 37, 1, 3, 2, 1, 1, 3);
            valuesHeader['F'] = new DiskAttribute('F', 38, 1, 3, 2, 3, 1, 1);
            valuesHeader['G'] = new DiskAttribute('G', 39, 2, 1, 1, 3, 1, 3);
            valuesHeader['H'] = new DiskAttribute('H', 40, 2, 3, 1, 1, 1, 3);
            valuesHeader['I'] = new DiskAttribute('I', 41, 2, 3, 1, 3, 1, 1);
            valuesHeader['J'] = new DiskAttribute('J', 42, 1, 1, 2, 1, 3, 3);
            valuesHeader['K'] = new DiskAttribute('K', 43, 1, 1, 2, 3, 3, 1);
            valuesHeader['L'] = new DiskAttribute('L', 44, 1, 3, 2, 1, 3, 1);
            valuesHeader['M'] = new DiskAttribute('M', 45, 1, 1, 3, 1, 2, 3);
            valuesHeader['N'] = new DiskAttribute('N', 46, 1, 1, 3, 3, 2, 1);
            valuesHeader['O'] = new DiskAttribute('O', 47, 1, 3, 3, 1, 2, 1);
            valuesHeader['P'] = new DiskAttribute('P', 48, 3, 1, 3, 1, 2, 1);
            valuesHeader['Q'] = new DiskAttribute('Q', 49, 2, 1, 1, 3, 3, 1);
            valuesHeader['R'] = new DiskAttribute('R', 50, 2, 3, 1, 1, 3, 1);
            valuesHeader['S'] = new DiskAttribute('S', 51, 2, 1, 3, 1, 1, 3);
            valuesHeader['T'] = new DiskAttribute('T', 52, 2, 1, 3, 3, 1, 1);
            valuesHeader['U'] = new DiskAttribute('U', 53, 2, 1, 3, 1, 3, 1);
            valuesHeader['V'] = new DiskAttribute('V', 54, 3, 1, 1, 1, 2, 3);
            valuesHeader['W'] = new DiskAttribute('W', 55, 3, 1, 1, 3, 2, 1);
            valuesHeader['X'] = new DiskAttribute('X', 56, 3, 3, 1, 1, 2, 1);
            valuesHeader['Y'] = new DiskAttribute('Y', 57, 3, 1, 2, 1, 1, 3);
            valuesHeader['Z'] = new DiskAttribute('Z', 58, 3, 1, 2, 3, 1, 1);
            valuesHeader['['] = new DiskAttribute('[', 59, 3, 3, 2, 1, 1, 1);
            valuesHeader['\\'] = new DiskAttribute('\\', 60, 3, 1, 4, 1, 1, 1);
            valuesHeader[']'] = new DiskAttribute(']', 61, 2, 2, 1, 4, 1, 1);
            valuesHeader['^'] = new DiskAttribute('^', 62, 4, 3, 1, 1, 1, 1);
            valuesHeader['_'] = new DiskAttribute('_', 63, 1, 1, 1, 2, 2, 4);
            valuesHeader['`'] = new DiskAttribute('`', 64, 1, 1, 1, 4, 2, 2);
            valuesHeader['a'] = new DiskAttribute('a', 65, 1, 2, 1, 1, 2, 4);
            valuesHeader['b'] = new DiskAttribute('b', 66, 1, 2, 1, 4, 2, 1);
            valuesHeader['c'] = new DiskAttribute('c', 67, 1, 4, 1, 1, 2, 2);
            valuesHeader['d'] = new DiskAttribute('d', 68, 1, 4, 1, 2, 2, 1);
            valuesHeader['e'] = new DiskAttribute('e', 69, 1, 1, 2, 2, 1, 4);
            valuesHeader['f'] = new DiskAttribute('f', 70, 1, 1, 2, 4, 1, 2);
            valuesHeader['g'] = new DiskAttribute('g', 71, 1, 2, 2, 1, 1, 4);
            valuesHeader['h'] = new DiskAttribute('h', 72, 1, 2, 2, 4, 1, 1);
            valuesHeader['i'] = new DiskAttribute('i', 73, 1, 4, 2, 1, 1, 2);
            valuesHeader['j'] = new DiskAttribute('j', 74, 1, 4, 2, 2, 1, 1);
            valuesHeader['k'] = new DiskAttribute('k', 75, 2, 4, 1, 2, 1, 1);
            valuesHeader['l'] = new DiskAttribute('l', 76, 2, 2, 1, 1, 1, 4);
            valuesHeader['m'] = new DiskAttribute('m', 77, 4, 1, 3, 1, 1, 1);
            valuesHeader['n'] = new DiskAttribute('n', 78, 2, 4, 1, 1, 1, 2);
            valuesHeader['o'] = new DiskAttribute('o', 79, 1, 3, 4, 1, 1, 1);
            valuesHeader['p'] = new DiskAttribute('p', 80, 1, 1, 1, 2, 4, 2);
            valuesHeader['q'] = new DiskAttribute('q', 81, 1, 2, 1, 1, 4, 2);
            valuesHeader['r'] = new DiskAttribute('r', 82, 1, 2, 1, 2, 4, 1);
            valuesHeader['s'] = new DiskAttribute('s', 83, 1, 1, 4, 2, 1, 2);
            valuesHeader['t'] = new DiskAttribute('t', 84, 1, 2, 4, 1, 1, 2);
            valuesHeader['u'] = new DiskAttribute('u', 85, 1, 2, 4, 2, 1, 1);
            valuesHeader['v'] = new DiskAttribute('v', 86, 4, 1, 1, 2, 1, 2);
            valuesHeader['w'] = new DiskAttribute('w', 87, 4, 2, 1, 1, 1, 2);
            valuesHeader['x'] = new DiskAttribute('x', 88, 4, 2, 1, 2, 1, 1);
            valuesHeader['y'] = new DiskAttribute('y', 89, 2, 1, 2, 1, 4, 1);
            valuesHeader['z'] = new DiskAttribute('z', 90, 2, 1, 4, 1, 2, 1);
            valuesHeader['{'] = new DiskAttribute('{', 91, 4, 1, 2, 1, 2, 1);
            valuesHeader['|'] = new DiskAttribute('|', 92, 1, 1, 1, 1, 4, 3);
            valuesHeader['}'] = new DiskAttribute('}', 93, 1, 1, 1, 3, 4, 1);
            valuesHeader['~'] = new DiskAttribute('~', 94, 1, 3, 1, 1, 4, 1);
            valuesHeader['\x7f'] = new DiskAttribute('\x7f', 95, 1, 1, 4, 1, 1, 3);
            valuesHeader['ð'] = new DiskAttribute('ð', 98 + 4, 4, 1, 1, 1, 3, 1);
            valuesHeader['ñ'] = new DiskAttribute('ñ', 93 + 4, 4, 1, 1, 1, 1, 3);
            valuesHeader['ò'] = new DiskAttribute('ò', 92 + 4, 1, 1, 4, 3, 1, 1);
            valuesHeader['ó'] = new DiskAttribute('ó', 96 + 4, 1, 1, 4, 1, 3, 1);
            valuesHeader['ô'] = new DiskAttribute('ô', 94 + 4, 4, 1, 1, 3, 1, 1);
            valuesHeader['ü'] = new DiskAttribute('ü', 95 + 4, 1, 1, 3, 1, 4, 1);
            valuesHeader['ú'] = new DiskAttribute('ú', 97 + 4, 3, 1, 1, 1, 4, 1);
            valuesHeader['ý'] = new DiskAttribute('ý', 100 + 4, 2, 1, 1, 2, 1, 4);
            valuesHeader['ÿ'] = new DiskAttribute('ÿ', 0 - 1, 2, 3, 3, 1, 1, 1, 2);
        }

        protected override string GetDataToEncode(string originalData)
        {
            return originalData;
        }
        #endregion

    }
}
