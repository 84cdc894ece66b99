using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// SHA-256.
    /// </summary>
    internal class Sha256Digest : DirectoryTable
    {
        internal Sha256Digest()
        {
        }

        internal override byte[] RebuildPath(byte[] data, int offset, int count)
        {
            return SHA256.HashData(new ReadOnlySpan<byte>(data, offset, count));
        }
    }
}
