using System.Collections.Generic;
using System.Globalization;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Character tables of the SASLprep profile of stringprep (RFC 4013, RFC 3454) used to
    /// prepare AES-256 passwords. Each char[][] entry is one character or an inclusive range.
    /// The unassigned and left-to-right tables are taken from the Unicode data of the runtime.
    /// </summary>
    internal static class SaslPrepTables
    {
        /// <summary>
        /// A.1: unassigned code points.
        /// </summary>
        internal static readonly char[][] Unassigned = Ranges(c => CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.OtherNotAssigned);

        /// <summary>
        /// B.1: characters mapped to nothing.
        /// </summary>
        internal static readonly char[][] MappedToNothing =
        {
            new[] { '\u00AD' }, new[] { '\u034F' }, new[] { '\u1806' }, new[] { '\u180B', '\u180D' },
            new[] { '\u200B', '\u200D' }, new[] { '\u2060' }, new[] { '\uFE00', '\uFE0F' }, new[] { '\uFEFF' }
        };

        /// <summary>
        /// C.1.2: non-ASCII space characters (mapped to a space).
        /// </summary>
        internal static readonly char[] NonAsciiSpaces =
        {
            '\u00A0', '\u1680', '\u2000', '\u2001', '\u2002', '\u2003', '\u2004', '\u2005', '\u2006', '\u2007',
            '\u2008', '\u2009', '\u200A', '\u200B', '\u202F', '\u205F', '\u3000'
        };

        /// <summary>
        /// C.2.1 and C.2.2: control characters.
        /// </summary>
        internal static readonly char[][] ControlCharacters =
        {
            new[] { '\u0000', '\u001F' }, new[] { '\u007F', '\u009F' }, new[] { '\u06DD' }, new[] { '\u070F' },
            new[] { '\u180E' }, new[] { '\u200C', '\u200D' }, new[] { '\u2028', '\u2029' }, new[] { '\u2060', '\u2063' },
            new[] { '\u206A', '\u206F' }, new[] { '\uFEFF' }, new[] { '\uFFF9', '\uFFFC' }
        };

        /// <summary>
        /// C.3: private use.
        /// </summary>
        internal static readonly char[][] PrivateUse = { new[] { '\uE000', '\uF8FF' } };

        /// <summary>
        /// C.4: non-character code points.
        /// </summary>
        internal static readonly char[][] NonCharacters = { new[] { '\uFDD0', '\uFDEF' }, new[] { '\uFFFE', '\uFFFF' } };

        /// <summary>
        /// C.5: surrogate code points. A .NET string holds characters beyond U+FFFF as surrogate
        /// pairs, which are not surrogate code points, so no UTF-16 unit is listed.
        /// </summary>
        internal static readonly char[][] Surrogates = new char[0][];

        /// <summary>
        /// C.6: inappropriate for plain text.
        /// </summary>
        internal static readonly char[][] InappropriateForPlainText = { new[] { '\uFFF9', '\uFFFD' } };

        /// <summary>
        /// C.7: inappropriate for canonical representation.
        /// </summary>
        internal static readonly char[][] InappropriateForCanonical = { new[] { '\u2FF0', '\u2FFB' } };

        /// <summary>
        /// C.8: change display properties or deprecated.
        /// </summary>
        internal static readonly char[][] DisplayPropertyChanging =
        {
            new[] { '\u0340', '\u0341' }, new[] { '\u200E', '\u200F' }, new[] { '\u202A', '\u202E' }, new[] { '\u206A', '\u206F' }
        };

        /// <summary>
        /// C.9: tagging characters (all beyond U+FFFF, so none is a single UTF-16 unit).
        /// </summary>
        internal static readonly char[][] Tagging = new char[0][];

        /// <summary>
        /// D.1: characters with bidirectional property R or AL. A password holding any of them
        /// must not hold D.2 characters and must start and end with one of them.
        /// </summary>
        internal static readonly char[][] RightToLeft =
        {
            new[] { '\u05BE' }, new[] { '\u05C0' }, new[] { '\u05C3' }, new[] { '\u05D0', '\u05EA' }, new[] { '\u05F0', '\u05F4' },
            new[] { '\u061B' }, new[] { '\u061F' }, new[] { '\u0621', '\u063A' }, new[] { '\u0640', '\u064A' },
            new[] { '\u066D', '\u066F' }, new[] { '\u0671', '\u06D5' }, new[] { '\u06DD' }, new[] { '\u06E5', '\u06E6' },
            new[] { '\u06FA', '\u06FE' }, new[] { '\u0700', '\u070D' }, new[] { '\u0710' }, new[] { '\u0712', '\u072C' },
            new[] { '\u0780', '\u07A5' }, new[] { '\u07B1' }, new[] { '\u200F' }, new[] { '\uFB1D' }, new[] { '\uFB1F', '\uFB28' },
            new[] { '\uFB2A', '\uFB36' }, new[] { '\uFB38', '\uFB3C' }, new[] { '\uFB3E' }, new[] { '\uFB40', '\uFB41' },
            new[] { '\uFB43', '\uFB44' }, new[] { '\uFB46', '\uFBB1' }, new[] { '\uFBD3', '\uFD3D' }, new[] { '\uFD50', '\uFD8F' },
            new[] { '\uFD92', '\uFDC7' }, new[] { '\uFDF0', '\uFDFC' }, new[] { '\uFE70', '\uFE74' }, new[] { '\uFE76', '\uFEFC' }
        };

        /// <summary>
        /// D.2: characters with bidirectional property L (letters and spacing marks of the
        /// left-to-right scripts).
        /// </summary>
        internal static readonly char[][] LeftToRight = Ranges(IsLeftToRight);

        private static bool IsLeftToRight(char c)
        {
            if ((c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF'))
            {
                return false;
            }
            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(c);
            return category == UnicodeCategory.UppercaseLetter || category == UnicodeCategory.LowercaseLetter
                || category == UnicodeCategory.TitlecaseLetter || category == UnicodeCategory.ModifierLetter
                || category == UnicodeCategory.OtherLetter || category == UnicodeCategory.SpacingCombiningMark;
        }

        /// <summary>
        /// Builds the ranges of the UTF-16 units (surrogates excluded) that satisfy test.
        /// </summary>
        private static char[][] Ranges(System.Func<char, bool> test)
        {
            List<char[]> ranges = new List<char[]>();
            int start = -1;
            for (int c = 0; c <= 0x10000; c++)
            {
                bool inside = c < 0x10000 && !char.IsSurrogate((char)c) && test((char)c);
                if (inside && start < 0)
                {
                    start = c;
                }
                else if (!inside && start >= 0)
                {
                    ranges.Add(start == c - 1 ? new[] { (char)start } : new[] { (char)start, (char)(c - 1) });
                    start = -1;
                }
            }
            return ranges.ToArray();
        }
    }
}
