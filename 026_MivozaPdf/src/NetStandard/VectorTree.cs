namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds a pair of codeword sequences.
    /// </summary>
    internal sealed class VectorTree
    {
        /// <summary>
        /// Both sequences are kept as given, with no copies made.
        /// </summary>
        private MethodType first;
        private MethodType second;

        internal VectorTree(MethodType first, MethodType second)
        {
            this.first = first;
            this.second = second;
        }

        internal MethodType ListMemory()
        {
            return this.first;
        }

        internal MethodType CloseBitmap()
        {
            return this.second;
        }
    }
}
