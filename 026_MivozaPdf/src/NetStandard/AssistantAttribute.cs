using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// SHA-256.
    /// </summary>
    internal class AssistantAttribute : DirectoryTable
    {
        internal AssistantAttribute()
        {
        }

        /// <summary>
        /// Hashes count bytes from offset and returns the 32-byte digest.
        /// </summary>
        internal override byte[] RebuildPath(byte[] data, int offset, int count)
        {
            return SHA256.HashData(new ReadOnlySpan<byte>(data, offset, count));
        }
    }
}
