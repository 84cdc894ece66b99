namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Encoder base class. The default AllocateNode returns null, so callers must handle null.
    /// </summary>
    class ReferenceTable
    {
        public ReferenceTable()
        {
        }

        internal virtual byte[] AllocateNode(byte[] codewords)
        {
            return null;
        }
    }
}
