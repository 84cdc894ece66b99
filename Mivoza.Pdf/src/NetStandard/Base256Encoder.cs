/*
 * Wraps a byte array as a Data Matrix Base 256 segment: a leading codeword 0xe7, then a one- or
 * two-byte length, then the data. Every byte after the first is scrambled by its position.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    class Base256Encoder : DataMatrixEncoder
    {

        internal Base256Encoder() : base()
        {
        }
        /// <summary>
        /// Adds (149 × (position + 1)) mod 255 + 1 and wraps past 255. At position 1 the addend is
        /// 44, so 10 becomes 54 and 250 becomes 38.
        /// </summary>
        private byte Randomize255(int x, int codeword)
        {
            int pseudoRandom = ((149 * (codeword + 1)) % 0xff) + 1;
            int value = x + pseudoRandom;
            if (value <= 0xff)
            {
                return (byte)value;
            }
            return (byte)(value - 0x100);
        }

        internal override byte[] Encode(byte[] codewords)
        {
            if (codewords == null)
                return null;
            int lengthBytes = 1;
            if (codewords.Length > 249)
            {
                lengthBytes++;
            }
            byte[] buffer = new byte[(1 + lengthBytes) + codewords.Length];
            buffer[0] = 0xe7;
            if (codewords.Length <= 249)
            {
                buffer[1] = (byte)codewords.Length;
            }
            else
            {
                // Data over 249 bytes takes two length bytes, so a length of 300 gives 250 and
                // then 50.
                buffer[1] = (byte)((codewords.Length / 250) + 0xf9);
                buffer[2] = (byte)(codewords.Length % 250);
            }

            Array.Copy(codewords, 0, buffer, 1 + lengthBytes, codewords.Length);
            for (int i = 1; i < buffer.Length; i++)
            {
                buffer[i] = this.Randomize255(buffer[i], i);
            }
            return buffer;
        }
    }
}
