/*
 * Turns 7-bit ASCII text into the smaller symbol set the Code 39 base class handles, rewriting
 * each input character as one or two base symbols before the base class draws it. Initialize
 * widens the allowed input to all 128 codes from 0 to 127 and fills a table that maps each code to
 * its replacement. GetDataToEncode then walks the data and joins the replacements together. The
 * table is filled only inside Initialize, so Initialize must run before GetDataToEncode is called.
 * Digits, capital letters and the space pass through as they are; every other character becomes a
 * two-symbol pair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode39ExtendedBarcode : PdfCode39Barcode
    {
        /// <summary>
        /// Maps each character from code 0 to code 127 to the base symbols that stand for it: one
        /// symbol for characters that pass through, two for shifted ones.
        /// </summary>
        private Dictionary<char, char[]> extendedSymbols;

        public PdfCode39ExtendedBarcode ()
            : base()
        {
        }

        public PdfCode39ExtendedBarcode(string data)
            : base(data)
        {
            
        }

        /// <summary>
        /// Replaces the base character rules with the extended ones and builds the replacement
        /// table that GetDataToEncode reads.
        /// </summary>
        protected override void Initialize()
        {
            // The base setup runs first, so the allowedSymbols assignment below replaces what the
            // base class set instead of being overwritten by it.
            base.Initialize();

            // Lists every character from code 0 to code 127 in ascending order, which are the same
            // 128 characters used as keys in extendedSymbols below, so every allowed character
            // also has a replacement.
            this.allowedSymbols = "\0\u0001\u0002\u0003\u0004\u0005\u0006\u0007" +
                                "\b\t\n\u000b\f\r\u000e\u000f" +
                                "\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017" +
                                "\u0018\u0019\u001a\u001b\u001c\u001d\u001e\u001f" +
                                " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ" +
                                "[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007F";

            // The field has no initializer, so the table exists only after Initialize has run; the
            // indexer assignments below replace keys rather than add them, so no key can be
            // entered twice.
            this.extendedSymbols = new Dictionary<char, char[]>();

            // Control codes 1 to 26 use the '$' shift followed by the letter at the same position,
            // so code 0x01 becomes "$A" and code 0x1A becomes "$Z"; code 0 differs and uses "%U".
            this.extendedSymbols['\x00'] = new char[] { '%', 'U' };
            this.extendedSymbols['\x01'] = new char[] { '$', 'A' };
            this.extendedSymbols['\x02'] = new char[] { '$', 'B' };
            this.extendedSymbols['\x03'] = new char[] { '$', 'C' };
            this.extendedSymbols['\x04'] = new char[] { '$', 'D' };
            this.extendedSymbols['\x05'] = new char[] { '$', 'E' };
            this.extendedSymbols['\x06'] = new char[] { '$', 'F' };
            this.extendedSymbols['\x07'] = new char[] { '$', 'G' };
            this.extendedSymbols['\x08'] = new char[] { '$', 'H' };
            this.extendedSymbols['\x09'] = new char[] { '$', 'I' };
            this.extendedSymbols['\x0A'] = new char[] { '$', 'J' };
            this.extendedSymbols['\x0B'] = new char[] { '$', 'K' };
            this.extendedSymbols['\x0C'] = new char[] { '$', 'L' };
            this.extendedSymbols['\x0D'] = new char[] { '$', 'M' };
            this.extendedSymbols['\x0E'] = new char[] { '$', 'N' };
            this.extendedSymbols['\x0F'] = new char[] { '$', 'O' };
            this.extendedSymbols['\x10'] = new char[] { '$', 'P' };
            this.extendedSymbols['\x11'] = new char[] { '$', 'Q' };
            this.extendedSymbols['\x12'] = new char[] { '$', 'R' };
            this.extendedSymbols['\x13'] = new char[] { '$', 'S' };
            this.extendedSymbols['\x14'] = new char[] { '$', 'T' };
            this.extendedSymbols['\x15'] = new char[] { '$', 'U' };
            this.extendedSymbols['\x16'] = new char[] { '$', 'V' };
            this.extendedSymbols['\x17'] = new char[] { '$', 'W' };
            this.extendedSymbols['\x18'] = new char[] { '$', 'X' };
            this.extendedSymbols['\x19'] = new char[] { '$', 'Y' };
            this.extendedSymbols['\x1A'] = new char[] { '$', 'Z' };
            // Codes 0x1B to 0x1F switch to the '%' shift and start again from 'A'.
            this.extendedSymbols['\x1B'] = new char[] { '%', 'A' };
            this.extendedSymbols['\x1C'] = new char[] { '%', 'B' };
            this.extendedSymbols['\x1D'] = new char[] { '%', 'C' };
            this.extendedSymbols['\x1E'] = new char[] { '%', 'D' };
            this.extendedSymbols['\x1F'] = new char[] { '%', 'E' };

            // The space stays a single symbol; the punctuation from '!' to '/' becomes '/' plus a
            // letter, so '!' is "/A" and '/' itself is "/O".
            this.extendedSymbols[' '] = new char[] { ' ' };
            this.extendedSymbols['!'] = new char[] { '/', 'A' };
            this.extendedSymbols['"'] = new char[] { '/', 'B' };
            this.extendedSymbols['#'] = new char[] { '/', 'C' };
            this.extendedSymbols['$'] = new char[] { '/', 'D' };
            this.extendedSymbols['%'] = new char[] { '/', 'E' };
            this.extendedSymbols['&'] = new char[] { '/', 'F' };
            this.extendedSymbols['\''] = new char[] { '/', 'G' };
            this.extendedSymbols['('] = new char[] { '/', 'H' };
            this.extendedSymbols[')'] = new char[] { '/', 'I' };
            this.extendedSymbols['*'] = new char[] { '/', 'J' };
            this.extendedSymbols['+'] = new char[] { '/', 'K' };
            this.extendedSymbols[','] = new char[] { '/', 'L' };
            this.extendedSymbols['-'] = new char[] { '/', 'M' };
            this.extendedSymbols['.'] = new char[] { '/', 'N' };
            this.extendedSymbols['/'] = new char[] { '/', 'O' };

            // Digits map to themselves and take one symbol each.
            this.extendedSymbols['0'] = new char[] { '0' };
            this.extendedSymbols['1'] = new char[] { '1' };
            this.extendedSymbols['2'] = new char[] { '2' };
            this.extendedSymbols['3'] = new char[] { '3' };
            this.extendedSymbols['4'] = new char[] { '4' };
            this.extendedSymbols['5'] = new char[] { '5' };
            this.extendedSymbols['6'] = new char[] { '6' };
            this.extendedSymbols['7'] = new char[] { '7' };
            this.extendedSymbols['8'] = new char[] { '8' };
            this.extendedSymbols['9'] = new char[] { '9' };

            // ':' takes the '/' shift with 'Z', while ';' through '@' take the '%' shift; '@' uses
            // 'V' instead of continuing the run from 'F' to 'J'.
            this.extendedSymbols[':'] = new char[] { '/', 'Z' };
            this.extendedSymbols[';'] = new char[] { '%', 'F' };
            this.extendedSymbols['<'] = new char[] { '%', 'G' };
            this.extendedSymbols['='] = new char[] { '%', 'H' };
            this.extendedSymbols['>'] = new char[] { '%', 'I' };
            this.extendedSymbols['?'] = new char[] { '%', 'J' };
            this.extendedSymbols['@'] = new char[] { '%', 'V' };

            // Capital letters pass through as they are.
            this.extendedSymbols['A'] = new char[] { 'A' };
            this.extendedSymbols['B'] = new char[] { 'B' };
            this.extendedSymbols['C'] = new char[] { 'C' };
            this.extendedSymbols['D'] = new char[] { 'D' };
            this.extendedSymbols['E'] = new char[] { 'E' };
            this.extendedSymbols['F'] = new char[] { 'F' };
            this.extendedSymbols['G'] = new char[] { 'G' };
            this.extendedSymbols['H'] = new char[] { 'H' };
            this.extendedSymbols['I'] = new char[] { 'I' };
            this.extendedSymbols['J'] = new char[] { 'J' };
            this.extendedSymbols['K'] = new char[] { 'K' };
            this.extendedSymbols['L'] = new char[] { 'L' };
            this.extendedSymbols['M'] = new char[] { 'M' };
            this.extendedSymbols['N'] = new char[] { 'N' };
            this.extendedSymbols['O'] = new char[] { 'O' };
            this.extendedSymbols['P'] = new char[] { 'P' };
            this.extendedSymbols['Q'] = new char[] { 'Q' };
            this.extendedSymbols['R'] = new char[] { 'R' };
            this.extendedSymbols['S'] = new char[] { 'S' };
            this.extendedSymbols['T'] = new char[] { 'T' };
            this.extendedSymbols['U'] = new char[] { 'U' };
            this.extendedSymbols['V'] = new char[] { 'V' };
            this.extendedSymbols['W'] = new char[] { 'W' };
            this.extendedSymbols['X'] = new char[] { 'X' };
            this.extendedSymbols['Y'] = new char[] { 'Y' };
            this.extendedSymbols['Z'] = new char[] { 'Z' };

            // These characters share the '%' shift; '`' uses 'W', outside the run from 'K' to 'O'
            // used by the other five.
            this.extendedSymbols['['] = new char[] { '%', 'K' };
            this.extendedSymbols['\\'] = new char[] { '%', 'L' };
            this.extendedSymbols[']'] = new char[] { '%', 'M' };
            this.extendedSymbols['^'] = new char[] { '%', 'N' };
            this.extendedSymbols['_'] = new char[] { '%', 'O' };
            this.extendedSymbols['`'] = new char[] { '%', 'W' };

            // Lower-case letters become '+' followed by the matching capital, so 'q' becomes "+Q".
            this.extendedSymbols['a'] = new char[] { '+', 'A' };
            this.extendedSymbols['b'] = new char[] { '+', 'B' };
            this.extendedSymbols['c'] = new char[] { '+', 'C' };
            this.extendedSymbols['d'] = new char[] { '+', 'D' };
            this.extendedSymbols['e'] = new char[] { '+', 'E' };
            this.extendedSymbols['f'] = new char[] { '+', 'F' };
            this.extendedSymbols['g'] = new char[] { '+', 'G' };
            this.extendedSymbols['h'] = new char[] { '+', 'H' };
            this.extendedSymbols['i'] = new char[] { '+', 'I' };
            this.extendedSymbols['j'] = new char[] { '+', 'J' };
            this.extendedSymbols['k'] = new char[] { '+', 'K' };
            this.extendedSymbols['l'] = new char[] { '+', 'L' };
            this.extendedSymbols['m'] = new char[] { '+', 'M' };
            this.extendedSymbols['n'] = new char[] { '+', 'N' };
            this.extendedSymbols['o'] = new char[] { '+', 'O' };
            this.extendedSymbols['p'] = new char[] { '+', 'P' };
            this.extendedSymbols['q'] = new char[] { '+', 'Q' };
            this.extendedSymbols['r'] = new char[] { '+', 'R' };
            this.extendedSymbols['s'] = new char[] { '+', 'S' };
            this.extendedSymbols['t'] = new char[] { '+', 'T' };
            this.extendedSymbols['u'] = new char[] { '+', 'U' };
            this.extendedSymbols['v'] = new char[] { '+', 'V' };
            this.extendedSymbols['w'] = new char[] { '+', 'W' };
            this.extendedSymbols['x'] = new char[] { '+', 'X' };
            this.extendedSymbols['y'] = new char[] { '+', 'Y' };
            this.extendedSymbols['z'] = new char[] { '+', 'Z' };

            // Characters from '{' to code 0x7F continue the '%' shift from 'P' to 'T'.
            this.extendedSymbols['{'] = new char[] { '%', 'P' };
            this.extendedSymbols['|'] = new char[] { '%', 'Q' };
            this.extendedSymbols['}'] = new char[] { '%', 'R' };
            this.extendedSymbols['~'] = new char[] { '%', 'S' };
            this.extendedSymbols['\x7F'] = new char[] { '%', 'T' };

        }

        /// <summary>
        /// Builds the string the base class encodes by appending each character's replacement in
        /// order. For example, "Ab!" becomes "A" + "+B" + "/A" = "A+B/A", five symbols for three
        /// characters. An empty input gives an empty string, and a null input throws when its
        /// Length is read.
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder datastore = new StringBuilder();
            int i = 0;
            while (i < originalData.Length)
            {
                // A character missing from the table, such as any code above 127, makes the
                // Dictionary indexer throw KeyNotFoundException, so the input must stay within
                // codes 0 to 127.
                char[] value = this.extendedSymbols[originalData[i]];
                if (value != null)
                {
                    // Copies the one or two symbols in order, which keeps the shift character
                    // ahead of its letter.
                    for (int j = 0; j < value.Length; j++)
                    {
                        datastore.Append(value[j]);
                    }
                }
                i++;
            }
            return datastore.ToString();
        }
    }

}
