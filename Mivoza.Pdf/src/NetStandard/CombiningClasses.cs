using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Canonical combining classes for the normaliser in UnicodeNormalizer, by 256-character page:
    /// previousAddress gives each page's row in address, or -1 for a page without combining
    /// marks. The values are ranks that keep the order and equality of the Unicode classes; they
    /// are found by letting the runtime's normaliser reorder pairs of marks.
    /// </summary>
    internal static class CombiningClasses
    {
        internal static readonly int[] PageRows = new int[256];
        internal static readonly int[,] Classes;

        /// <summary>
        /// Marks of the lowest (1, overlay) and highest (240) combining class.
        /// </summary>
        private const char LowestMark = '\u0334';
        private const char HighestMark = '\u0345';

        static CombiningClasses()
        {
            List<char> marks = new List<char>();
            for (int c = 0x300; c < 0x10000; c++)
            {
                char mark = (char)c;
                if (char.IsSurrogate(mark) || !IsMark(mark))
                {
                    continue;
                }
                if (Reorders(HighestMark, mark) || Reorders(mark, LowestMark) || mark == LowestMark || mark == HighestMark)
                {
                    marks.Add(mark);
                }
            }
            marks.Sort(Compare);

            Dictionary<char, int> ranks = new Dictionary<char, int>();
            int rank = 0;
            for (int i = 0; i < marks.Count; i++)
            {
                if (i == 0 || Compare(marks[i - 1], marks[i]) != 0)
                {
                    rank++;
                }
                ranks[marks[i]] = rank;
            }

            for (int page = 0; page < 256; page++)
            {
                PageRows[page] = -1;
            }
            List<int> pages = new List<int>();
            foreach (char mark in marks)
            {
                if (PageRows[mark >> 8] == -1)
                {
                    PageRows[mark >> 8] = pages.Count;
                    pages.Add(mark >> 8);
                }
            }
            Classes = new int[pages.Count, 256];
            foreach (KeyValuePair<char, int> entry in ranks)
            {
                Classes[PageRows[entry.Key >> 8], entry.Key & 0xFF] = entry.Value;
            }
        }

        private static bool IsMark(char c)
        {
            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(c);
            if (category != UnicodeCategory.NonSpacingMark && category != UnicodeCategory.SpacingCombiningMark && category != UnicodeCategory.EnclosingMark)
            {
                return false;
            }
            // Marks that decompose are replaced by their decomposition before classes are read.
            return c.ToString().Normalize(NormalizationForm.FormD) == c.ToString();
        }

        /// <summary>
        /// True when canonical ordering puts second before first (its class is lower).
        /// </summary>
        private static bool Reorders(char first, char second)
        {
            string text = "a" + first + second;
            return text.Normalize(NormalizationForm.FormD) == "a" + second + first;
        }

        private static int Compare(char x, char y)
        {
            if (x == y)
            {
                return 0;
            }
            if (Reorders(x, y))
            {
                return 1;
            }
            if (Reorders(y, x))
            {
                return -1;
            }
            return 0;
        }
    }
}
