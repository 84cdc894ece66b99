using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Bit reader for the old-style (TIFF 5) LZW variant, which packs codes least significant bit
    /// first.
    /// </summary>
    internal class OldStyleLzwBitReader : BitStreamReader
    {
        internal OldStyleLzwBitReader()
        {
        }

        public override int ReadBits(int count)
        {
            while (bitCount < count)
            {
                int b = Stream.ReadByte();
                if (b == -1)
                {
                    return -1;
                }
                bitBuffer |= (ulong)b << bitCount;
                bitCount += 8;
            }
            int value = (int)(bitBuffer & ((1UL << count) - 1));
            bitBuffer >>= count;
            bitCount -= count;
            return value;
        }
    }
}
