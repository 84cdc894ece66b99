/*
 * Turns a string into a decomposed and then recomposed form. Each character is first expanded,
 * either by the Hangul syllable arithmetic or by a lookup in the decomposition table. Combining
 * marks are then sorted into ascending combining-class order. Finally, each mark is merged into
 * the starter before it where a composite exists. All members are static and work on one
 * StringBuilder. The order matters: the composition loop tests blocking only against the class of
 * the character just before, which is enough only because the marks are already sorted.
 */
using System.Collections.Generic;
using System.Text;
namespace Mivoza.Pdf.NetStandard
{
    internal class UnicodeNormalizer
    {
        /// <summary>
        /// Hangul syllables are numbered from syllableBase as lead*blockCount + vowel*trailCount +
        /// trail, with each jamo counted from its own base. A trail index of 0 (trailBase itself)
        /// means the syllable has no trailing consonant.
        /// </summary>
        private const int syllableBase = 0xAC00;
        private const int leadBase = 0x1100;
        private const int vowelBase = 0x1161;
        private const int trailBase = 0x11A7;
        private const int leadCount = 19;
        private const int vowelCount = 21;
        private const int trailCount = 28;
        public UnicodeNormalizer()
        {
        }
        private static readonly int blockCount = vowelCount * trailCount;
        private static readonly int syllableCount = leadCount * blockCount;
        internal static string Normalize(string text)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                int index;
                // 44032 is syllableBase. Characters above the last syllable (44032 + 11172 - 1 =
                // 55203) that still fall in this range reach DecomposeHangul, which returns them
                // unchanged, so they skip the table lookup.
                if (c >= 44032 && c <= 55215)
                {
                    stringBuilder.Append(DecomposeHangul(c));
                }
                else
                {
                    index = FindDecomposition(c);
                    if (index == -1)
                    {
                        stringBuilder = stringBuilder.Append(c);
                    }
                    else
                    {
                        stringBuilder.Append(CompatibilityDecompositions.Decompositions[index]);
                    }
                }
                i++;
            }
            ReorderCombiningMarks(stringBuilder);
            // starterIndex is the last class-0 character, the only one that marks are composed
            // onto. lastClass is the class of the character just before j.
            int lastClass = 0;
            int starterIndex = 0;
            for (int j = 0; j < stringBuilder.Length; j++)
            {
                int combiningClass = GetCombiningClass(stringBuilder[j]);
                if (j > 0)
                {
                    // A character is blocked from the starter only by a mark of equal class. After
                    // sorting, a different lastClass means a lower one. lastClass 0 means the
                    // starter is right before j, which lets two starters, such as an LV syllable
                    // and a trailing jamo, combine.
                    if (lastClass == 0 || lastClass != combiningClass)
                    {
                        char starter = stringBuilder[starterIndex];
                        char next = stringBuilder[j];
                        int composite = ComposePair(starter, next);
                        if (composite != -1)
                        {
                            // The composite overwrites the starter in place and the consumed
                            // character is removed. j-- makes the loop's j++ land on the character
                            // that moved into position j.
                            stringBuilder[starterIndex] = (char)composite;
                            stringBuilder = stringBuilder.Remove(j, 1);
                            j--;
                            if (j == starterIndex)
                            {
                                lastClass = 0;
                                continue;
                            }
                            lastClass = GetCombiningClass(stringBuilder[j - 1]);
                            continue;
                        }
                    }
                }
                if (combiningClass == 0)
                {
                    starterIndex = j;
                }
                lastClass = combiningClass;
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Binary search over Pairs, a flat array of key/value pairs sorted by the keys at even
        /// indices; high is the pair count and is exclusive. Example with keys 10, 20, 30, 40: c =
        /// 5 tries 30, then 20, then 10, and returns -1 when middle equals low. c = 40 tries 30,
        /// moves low to 2, and finds 40 at pair 3.
        /// </summary>
        private static int FindDecomposition(char c)
        {
            int low = 0;
            int high = CompatibilityDecompositionIndex.Pairs.Length / 2;
            while (true)
            {
                int middle = (low + high) / 2;
                int key = CompatibilityDecompositionIndex.Pairs[middle * 2];
                if (c == key)
                {
                    // The value is an index into CompatibilityDecompositions.address, where the full decomposition
                    // string is kept.
                    return CompatibilityDecompositionIndex.Pairs[middle * 2 + 1];
                }
                if (middle == low)
                {
                    break;
                }
                if (c > key)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            return -1;
        }
        /// <summary>
        /// Two-level lookup: the high byte picks a row of Classes through PageRows and the low byte
        /// picks the column. A negative row means every character on that page has class 0.
        /// </summary>
        private static int GetCombiningClass(char c)
        {
            int page = c >> 8;
            int offset = c & 0xFF;
            int row = CombiningClasses.PageRows[page];
            if (row <= -1)
            {
                return 0;
            }
            return CombiningClasses.Classes[row, offset];
        }
        /// <summary>
        /// Makes repeated passes until one makes no swap. A nonzero-class mark that follows a
        /// higher class moves back one place at a time until the character before it has a class
        /// not above its own, so it never passes a starter or an equal class. Example: classes 0,
        /// 230, 220 become 0, 220, 230 after one swap.
        /// </summary>
        private static void ReorderCombiningMarks(StringBuilder text)
        {
            bool sorted = false;
            while (!sorted)
            {
                sorted = true;
                int previousClass = 0;
                if (text.Length > 0)
                {
                    previousClass = GetCombiningClass(text[0]);
                }
                for (int i = 0; i < text.Length - 1; i++)
                {
                    int nextClass = GetCombiningClass(text[i + 1]);
                    if (nextClass != 0 && previousClass > nextClass)
                    {
                        for (int j = i + 1; j > 0; j--)
                        {
                            if (GetCombiningClass(text[j - 1]) <= nextClass)
                            {
                                break;
                            }
                            char c = text[j];
                            text[j] = text[j - 1];
                            text[j - 1] = c;
                            sorted = false;
                        }
                        nextClass = previousClass;
                    }
                    previousClass = nextClass;
                }
            }
        }
        private static int GetCompositionIndex(char c)
        {
            int page = c >> 8;
            int offset = c & 0xFF;
            if (page >= CompositionPairs.PageRows.Length)
            {
                return -1;
            }
            int row = CompositionPairs.PageRows[page];
            if (row == -1)
            {
                return -1;
            }
            return CompositionPairs.CharIndex[row, offset];
        }
        /// <summary>
        /// Tries the Hangul arithmetic first. Otherwise the composition index sorts each character
        /// into a range: below GeneralSecondStart a general first character, up to SingleFirstStart
        /// a general second character, up to SingleSecondStart a character that is first in one
        /// pair only, and from there one that is second in one pair only. Returns -1 for no
        /// composite.
        /// </summary>
        private static int ComposePair(char first, char second)
        {
            int hangul = UnicodeNormalizer.ComposeHangul(first, second);
            if (hangul != -1)
            {
                return hangul;
            }
            int firstIndex = UnicodeNormalizer.GetCompositionIndex(first);
            if (firstIndex >= CompositionPairs.SingleFirstStart && firstIndex < CompositionPairs.SingleSecondStart)
            {
                if (second == CompositionPairs.SingleFirstPairs[firstIndex - CompositionPairs.SingleFirstStart, 0])
                {
                    return CompositionPairs.SingleFirstPairs[firstIndex - CompositionPairs.SingleFirstStart, 1];
                }
                return -1;
            }
            else
            {
                int secondIndex = UnicodeNormalizer.GetCompositionIndex(second);
                if (secondIndex >= CompositionPairs.SingleSecondStart)
                {
                    if (first == CompositionPairs.SingleSecondPairs[secondIndex - CompositionPairs.SingleSecondStart, 0])
                    {
                        return CompositionPairs.SingleSecondPairs[secondIndex - CompositionPairs.SingleSecondStart, 1];
                    }
                    return -1;
                }
                else
                {
                    if (firstIndex >= 0 && firstIndex < CompositionPairs.GeneralSecondStart && secondIndex >= CompositionPairs.GeneralSecondStart && secondIndex < CompositionPairs.SingleFirstStart)
                    {
                        // The general table is jagged: the row is the first character's index and
                        // the column is the second character's offset from GeneralSecondStart. A
                        // row too short for that column, or a '\0' entry, both mean there is no
                        // composite.
                        char[] array = CompositionPairs.Composites[firstIndex];
                        if (secondIndex - CompositionPairs.GeneralSecondStart < array.Length)
                        {
                            char c = array[secondIndex - CompositionPairs.GeneralSecondStart];
                            if (c == '\0')
                            {
                                return -1;
                            }
                            return c;
                        }
                    }
                    return -1;
                }
            }
        }
        /// <summary>
        /// Example U+AC01: index 1 gives lead 0x1100, vowel 0x1161 + (1 % 588) / 28 = 0x1161, and
        /// trail 0x11A7 + 1 = 0x11A8, so three units. For U+AC00 the trail equals trailBase, so
        /// only two units are returned.
        /// </summary>
        private static string DecomposeHangul(char c)
        {
            int syllableIndex = c - syllableBase;
            if (syllableIndex < 0 || syllableIndex >= UnicodeNormalizer.syllableCount)
            {
                return c.ToString();
            }
            StringBuilder stringBuilder = new StringBuilder();
            int lead = leadBase + syllableIndex / UnicodeNormalizer.blockCount;
            int vowel = vowelBase + syllableIndex % UnicodeNormalizer.blockCount / trailCount;
            int trail = trailBase + syllableIndex % trailCount;
            stringBuilder = stringBuilder.Append((char)lead);
            stringBuilder = stringBuilder.Append((char)vowel);
            if (trail != trailBase)
            {
                stringBuilder.Append((char)trail);
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Lead plus vowel gives an LV syllable: 0x1100 + 0x1161 gives 0xAC00 + (0*21 + 0)*28 =
        /// 0xAC00. An LV syllable (an index divisible by 28) plus a trailing jamo adds the trail
        /// index: 0xAC00 + 0x11A8 gives 0xAC01. Trail index 0 is excluded.
        /// </summary>
        private static int ComposeHangul(char first, char second)
        {
            int leadIndex = first - leadBase;
            if (0 <= leadIndex && leadIndex < leadCount)
            {
                int vowelIndex = second - vowelBase;
                if (0 <= vowelIndex && vowelIndex < vowelCount)
                {
                    return syllableBase + (leadIndex * vowelCount + vowelIndex) * trailCount;
                }
            }
            int syllableIndex = first - syllableBase;
            if (0 <= syllableIndex && syllableIndex < UnicodeNormalizer.syllableCount && syllableIndex % trailCount == 0)
            {
                int trailIndex = second - trailBase;
                if (0 < trailIndex && trailIndex < trailCount)
                {
                    return first + trailIndex;
                }
            }
            return -1;
        }
    }
}
