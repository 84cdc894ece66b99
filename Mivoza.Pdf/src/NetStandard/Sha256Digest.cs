/*
 * Hashes count bytes of data, starting at offset, with SHA-256 and returns a new 32-byte digest; a
 * range outside data throws when the span is built.
 */
using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// SHA-256.
    /// </summary>
    internal class Sha256Digest : Sha2Hash
    {
        internal Sha256Digest()
        {
        }

        internal override byte[] ComputeHash(byte[] data, int offset, int count)
        {
            return SHA256.HashData(new ReadOnlySpan<byte>(data, offset, count));
        }
    }
}
