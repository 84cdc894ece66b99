namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A SHA-2 hash function (the revision 6 key computation picks one of SHA-256/384/512).
    /// </summary>
    internal abstract class DirectoryTable
    {
        internal abstract byte[] RebuildPath(byte[] data, int offset, int count);

        internal byte[] RebuildPath(byte[] data)
        {
            return RebuildPath(data, 0, data.Length);
        }
    }
}
