/*
 * Builds, once when the type loads, lookup tables of canonical composition pairs from the
 * runtime's own normalisation. The static constructor tries every BMP character, finds each
 * composite's one-character first part and final mark, and sorts characters by whether they occur
 * in one pair or in several. PageRows and CharIndex map a character to its index, and the index
 * range tells which table holds its pairs.
 */
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Canonical composition pairs for the normaliser in UnicodeNormalizer, from the runtime's
    /// Unicode data. Every character that composes gets an index through idHandle (page row) and
    /// parentWindow (row, offset), or -1:
    /// [0, containerSet) first characters of several pairs (row of address);
    /// [containerSet, variableEnabled) second characters of several pairs (column of address);
    /// [variableEnabled, parentContainer) first characters of one pair (previousAddress: second,
    /// composite); from parentContainer on, second characters of one pair (outputMap: first,
    /// composite).
    /// </summary>
    internal static class CompositionPairs
    {
        /// <summary>
        /// By high byte of a character: the CharIndex row for that 256-character page, or -1 when
        /// no composing character lies on it.
        /// </summary>
        internal static readonly int[] PageRows = new int[256];
        /// <summary>
        /// [row, low byte] gives the character's index, or -1.
        /// </summary>
        internal static readonly int[,] CharIndex;
        /// <summary>
        /// [first index][second index − GeneralSecondStart] gives the composite; cells for pairs
        /// that do not compose keep the default '\0'.
        /// </summary>
        internal static readonly char[][] Composites;
        /// <summary>
        /// One row per single-use first character: its one second character, then the composite.
        /// </summary>
        internal static readonly char[,] SingleFirstPairs;
        /// <summary>
        /// One row per single-use second character: its one first character, then the composite.
        /// </summary>
        internal static readonly char[,] SingleSecondPairs;
        /// <summary>
        /// Starts of the index ranges; general firsts begin at 0, and single seconds run to the
        /// end.
        /// </summary>
        internal static readonly int GeneralSecondStart;
        internal static readonly int SingleFirstStart;
        internal static readonly int SingleSecondStart;

        static CompositionPairs()
        {
            Dictionary<long, char> pairs = new Dictionary<long, char>();
            Dictionary<char, int> firstCount = new Dictionary<char, int>();
            Dictionary<char, int> secondCount = new Dictionary<char, int>();
            for (int c = 0; c < 0x10000; c++)
            {
                // Lone surrogates are skipped, and so are the precomposed Hangul syllables
                // U+AC00–U+D7A3.
                if (char.IsSurrogate((char)c) || (c >= 0xAC00 && c <= 0xD7A3))
                {
                    continue;
                }
                string composite = ((char)c).ToString();
                string decomposed;
                try
                {
                    decomposed = composite.Normalize(NormalizationForm.FormD);
                }
                catch (System.ArgumentException)
                {
                    // Normalize throws ArgumentException on strings it treats as invalid, and such
                    // characters are skipped.
                    continue;
                }
                // A composite the normaliser does not produce again (an exclusion) is left out.
                if (decomposed.Length < 2 || decomposed.Normalize(NormalizationForm.FormC) != composite)
                {
                    continue;
                }
                // The pair is a one-character first part and the mark that completes it.
                for (int j = decomposed.Length - 1; j > 0; j--)
                {
                    // Example: U+1EA5 decomposes to a, U+0302, U+0301. Removing U+0301 leaves "a"
                    // + U+0302, which composes to U+00E2, and U+00E2 + U+0301 composes back to
                    // U+1EA5, giving the pair (U+00E2, U+0301). The search runs from the end, so
                    // the last mark is split off first.
                    string first = decomposed.Remove(j, 1).Normalize(NormalizationForm.FormC);
                    char second = decomposed[j];
                    if (first.Length == 1 && (first + second).Normalize(NormalizationForm.FormC) == composite)
                    {
                        // The key packs first into the high 16 bits and second into the low ones:
                        // (U+00E2, U+0301) becomes 0x00E20301.
                        pairs[((long)first[0] << 16) | second] = (char)c;
                        firstCount[first[0]] = firstCount.TryGetValue(first[0], out int f) ? f + 1 : 1;
                        secondCount[second] = secondCount.TryGetValue(second, out int s) ? s + 1 : 1;
                        break;
                    }
                }
            }

            Dictionary<char, int> index = new Dictionary<char, int>();
            List<char> generalFirsts = new List<char>();
            List<char> generalSeconds = new List<char>();
            List<char> singleFirsts = new List<char>();
            List<char> singleSeconds = new List<char>();
            // A character that occurs in more than one pair on a side is general, otherwise
            // single; counts are kept separately for each side.
            foreach (KeyValuePair<char, int> entry in firstCount)
            {
                (entry.Value > 1 ? generalFirsts : singleFirsts).Add(entry.Key);
            }
            foreach (KeyValuePair<char, int> entry in secondCount)
            {
                (entry.Value > 1 ? generalSeconds : singleSeconds).Add(entry.Key);
            }
            // Indices are laid out as consecutive ranges in the order general firsts, general
            // seconds, single firsts, single seconds.
            GeneralSecondStart = generalFirsts.Count;
            SingleFirstStart = GeneralSecondStart + generalSeconds.Count;
            SingleSecondStart = SingleFirstStart + singleFirsts.Count;
            for (int i = 0; i < generalFirsts.Count; i++)
            {
                index[generalFirsts[i]] = i;
            }
            for (int i = 0; i < generalSeconds.Count; i++)
            {
                index[generalSeconds[i]] = GeneralSecondStart + i;
            }
            for (int i = 0; i < singleFirsts.Count; i++)
            {
                index[singleFirsts[i]] = SingleFirstStart + i;
            }
            for (int i = 0; i < singleSeconds.Count; i++)
            {
                index[singleSeconds[i]] = SingleSecondStart + i;
            }

            Composites = new char[generalFirsts.Count][];
            for (int i = 0; i < Composites.Length; i++)
            {
                Composites[i] = new char[generalSeconds.Count];
            }
            SingleFirstPairs = new char[singleFirsts.Count, 2];
            SingleSecondPairs = new char[singleSeconds.Count, 2];
            // A pair is stored in every table its two indices qualify for: a single-use first or
            // second puts it in that side's table, and only a pair of two general characters goes
            // into Composites.
            foreach (KeyValuePair<long, char> pair in pairs)
            {
                char first = (char)(pair.Key >> 16);
                char second = (char)(pair.Key & 0xFFFF);
                int firstIndex = index[first];
                int secondIndex = index[second];
                if (firstIndex >= SingleFirstStart && firstIndex < SingleSecondStart)
                {
                    SingleFirstPairs[firstIndex - SingleFirstStart, 0] = second;
                    SingleFirstPairs[firstIndex - SingleFirstStart, 1] = pair.Value;
                }
                if (secondIndex >= SingleSecondStart)
                {
                    SingleSecondPairs[secondIndex - SingleSecondStart, 0] = first;
                    SingleSecondPairs[secondIndex - SingleSecondStart, 1] = pair.Value;
                }
                if (firstIndex < GeneralSecondStart && secondIndex >= GeneralSecondStart && secondIndex < SingleFirstStart)
                {
                    Composites[firstIndex][secondIndex - GeneralSecondStart] = pair.Value;
                }
            }

            // Every page starts at -1; a row is added the first time a page holds an indexed
            // character.
            for (int page = 0; page < 256; page++)
            {
                PageRows[page] = -1;
            }
            List<int> rows = new List<int>();
            foreach (char c in index.Keys)
            {
                if (PageRows[c >> 8] == -1)
                {
                    PageRows[c >> 8] = rows.Count;
                    rows.Add(c >> 8);
                }
            }
            // Rows are filled with -1 first, so characters on a used page that take part in no
            // pair read as -1.
            CharIndex = new int[rows.Count, 256];
            for (int row = 0; row < rows.Count; row++)
            {
                for (int offset = 0; offset < 256; offset++)
                {
                    CharIndex[row, offset] = -1;
                }
            }
            foreach (KeyValuePair<char, int> entry in index)
            {
                // Example: U+00E2 lands in the row for page 0x00, at offset 0xE2.
                CharIndex[PageRows[entry.Key >> 8], entry.Key & 0xFF] = entry.Value;
            }
        }
    }
}
