/// <summary>
/// Computes Adler-32 checksums.
/// </summary>
internal sealed class Adler32
{
    /*
    * ADLER32 ALGORITHM
    */
    private const int Base = 65521; // largest prime smaller than 65536
    /// <summary>
    /// Number of bytes summed before both sums are reduced modulo Base; it is the block length zlib
    /// uses so that the sums stay within 32 bits.
    /// </summary>
    private const int NMax = 5552;

    /// <summary>
    /// Extends the checksum adler over length bytes starting at index. For the single byte 97
    /// starting from 1: s1 = 1 + 97 = 98, s2 = 0 + 98 = 98, and the result is (98 &lt;&lt; 16) |
    /// 98.
    /// </summary>
    internal long ComputeChecksum(long adler, byte[] buffer, int index, int length)
    {
        if (buffer == null)
            return 1L;
        // adler packs two 16-bit sums: s1 in the low half and s2 in the high half.
        long s1 = adler & 0xffff;
        long s2 = (adler >> 16) & 0xffff;

        while (length > 0)
        {
            int k = length < NMax ? length : NMax;
            length -= k;
            // Handles sixteen bytes per pass with the same per-byte step as the tail loop below.
            while (k >= 16)
            {
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                s1 += buffer[index++] & 0xff;
                s2 += s1;
                k -= 16;
            }
            if (k != 0)
            {
                do
                {
                    s1 += buffer[index++] & 0xff;
                    s2 += s1;
                } while (--k != 0);
            }
            // Reducing after each block keeps both sums below Base.
            s1 %= Base;
            s2 %= Base;
        }
        // A zero or negative length skips the loop and returns the repacked input halves.
        return (s2 << 16) | s1;
    }
}
