using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Compatibility decompositions (NFKD) for the normaliser in UnicodeNormalizer:
    /// CompatibilityDecompositionIndex.address pairs each character with an index into CompatibilityDecompositions.address, which
    /// holds its full decomposition. Both are taken from the runtime's Unicode data.
    /// </summary>
    internal static class CompatibilityDecompositions
    {
        internal static readonly string[] Decompositions;

        static CompatibilityDecompositions()
        {
            List<int> pairs = new List<int>();
            List<string> decompositions = new List<string>();
            for (int c = 0; c < 0x10000; c++)
            {
                if (char.IsSurrogate((char)c) || (c >= 0xAC00 && c <= 0xD7A3))
                {
                    continue;
                }
                string text = ((char)c).ToString();
                string decomposed;
                try
                {
                    decomposed = text.Normalize(NormalizationForm.FormKD);
                }
                catch (System.ArgumentException)
                {
                    continue;
                }
                if (decomposed != text)
                {
                    pairs.Add(c);
                    pairs.Add(decompositions.Count);
                    decompositions.Add(decomposed);
                }
            }
            Decompositions = decompositions.ToArray();
            CompatibilityDecompositionIndex.Pairs = pairs.ToArray();
        }
    }

    /// <summary>
    /// Sorted pairs of character and index into CompatibilityDecompositions.address.
    /// </summary>
    internal static class CompatibilityDecompositionIndex
    {
        internal static int[] Pairs;

        static CompatibilityDecompositionIndex()
        {
            // Building the decompositions fills address.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CompatibilityDecompositions).TypeHandle);
        }
    }
}
