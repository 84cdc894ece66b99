/*
 * Maps a PDF glyph name to an integer character code. Any suffix is cut off and the name is looked
 * up in the shared glyph dictionary; failing that, it is parsed from a "uni"/"u" hexadecimal or
 * "a" decimal form, with 0 meaning no match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    public partial class PdfAdobeGlyphList
    {
        #region Public methods
        /// <summary>
        /// For internal use only.
        /// </summary>
        /// <param name="charName">For internal use only.</param>
        /// <returns>For internal use only.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static int LookupGlyphCode(string charName)
        {
            int suffixIndex = charName.IndexOfAny(new char[] { '.', '_' });
            // Only a separator after the first character cuts the name, so "A.sc" becomes "A"
            // while ".notdef" stays whole.
            if (suffixIndex > 0)
            {
                charName = charName.Substring(0, suffixIndex);
            }
            char unicodeValue = '\0';
            if (glyphTable.TryGetValue(charName, out unicodeValue))
            {
                return unicodeValue;
            }
            int uniCode = 0;
            // "uni" must be tested before "u", since every "uni" name also starts with "u".
            if (charName.StartsWith("uni"))
            {
                int start = "uni".Length;

                // A failed parse leaves uniCode at 0, while "uni0041" yields 0x41, which is 65.
                int.TryParse(charName.Substring(start), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uniCode);
            }
            else if (charName.StartsWith("u"))
            {
                int.TryParse(charName.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uniCode);
            }
            else if (charName.StartsWith("a"))
            {
                // Names shorter than three characters, such as "a1", are not parsed and return 0,
                // while "a10" yields 10.
                if (charName.Length >= 3)
                {
                    int.TryParse(charName.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out uniCode);
                }
            }

            return uniCode;
        }
        #endregion

        #region Private and internal fields and properties

        internal static Dictionary<string, char> GlyphTable => glyphTable;
        #endregion
    }
}
