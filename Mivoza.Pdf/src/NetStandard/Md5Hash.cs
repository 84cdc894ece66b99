using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// MD5 hashes for the RC4 and AES-128 key computations.
    /// </summary>
    internal class Md5Hash
    {
        internal Md5Hash()
        {
        }

        internal byte[] ComputeHash(byte[] data)
        {
            return MD5.HashData(data);
        }

        internal byte[] ComputeHash(byte[] data, int offset, int count)
        {
            return MD5.HashData(new System.ReadOnlySpan<byte>(data, offset, count));
        }

        /// <summary>
        /// Starts a new hash; every ComputeHash call already hashes only its own data.
        /// </summary>
        internal void Reset()
        {
        }
    }
}
