/*
 * Keeps the two codeword lists passed to the constructor and returns each unchanged, with no
 * validation.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds a pair of codeword sequences.
    /// </summary>
    internal sealed class VectorTree
    {
        private CodewordList first;
        private CodewordList second;

        internal VectorTree(CodewordList first, CodewordList second)
        {
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Returns the first constructor argument; CloseBitmap returns the second.
        /// </summary>
        internal CodewordList ListMemory()
        {
            return this.first;
        }

        internal CodewordList CloseBitmap()
        {
            return this.second;
        }
    }
}
