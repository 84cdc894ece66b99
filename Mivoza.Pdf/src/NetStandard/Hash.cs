using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// SHA-256 hashes for the AES-256 password and key computations.
    /// </summary>
    internal class Hash
    {
        internal Hash()
        {
        }

        internal byte[] Compute256(byte[] data)
        {
            return SHA256.HashData(data);
        }
    }
}
