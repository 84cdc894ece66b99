namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A SHA-2 hash function (the revision 6 key computation picks one of SHA-256/384/512).
    /// </summary>
    internal abstract class Sha2Hash
    {
        internal abstract byte[] ComputeHash(byte[] data, int offset, int count);

        internal byte[] ComputeHash(byte[] data)
        {
            return ComputeHash(data, 0, data.Length);
        }
    }
}
