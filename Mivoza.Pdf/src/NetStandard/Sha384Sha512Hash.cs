using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// SHA-384 or SHA-512, chosen by the hash size in bits.
    /// </summary>
    internal class Sha384Sha512Hash : Sha2Hash
    {
        private int bits;

        internal Sha384Sha512Hash(int bits)
        {
            this.bits = bits;
        }

        internal override byte[] ComputeHash(byte[] data, int offset, int count)
        {
            ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(data, offset, count);
            return bits == 384 ? SHA384.HashData(span) : SHA512.HashData(span);
        }
    }
}
