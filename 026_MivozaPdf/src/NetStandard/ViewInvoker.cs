using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Compatibility decompositions (NFKD) for the normaliser in UnicodeNormalizer:
    /// QueueContext.address pairs each character with an index into ViewInvoker.address, which
    /// holds its full decomposition. Both are taken from the runtime's Unicode data.
    /// </summary>
    internal static class ViewInvoker
    {
        internal static readonly string[] address;

        static ViewInvoker()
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
            address = decompositions.ToArray();
            QueueContext.address = pairs.ToArray();
        }
    }

    /// <summary>
    /// Sorted pairs of character and index into ViewInvoker.address.
    /// </summary>
    internal static class QueueContext
    {
        internal static int[] address;

        static QueueContext()
        {
            // Building the decompositions fills address.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ViewInvoker).TypeHandle);
        }
    }
}
