/*
 * Turns bytes into DataMatrix ASCII-mode codewords. Two adjacent digits pack into one codeword,
 * other bytes below 127 become value plus one, and higher bytes are written as 235 followed by
 * value minus 127. Null input returns null.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    class DataMatrixAsciiEncoder : DataMatrixEncoder
    {
        internal DataMatrixAsciiEncoder() : base()
        {
        }

        internal override byte[] Encode(byte[] codewords)
        {
            if (codewords == null)
                return null;
            MemoryStream memoryStream = new MemoryStream();
            for (int i = 0; i < codewords.Length; i++)
            {
                if (codewords[i] < 127)
                {
                    bool byteWritten = false;
                    if (codewords[i] >= 48 && codewords[i] <= 57
                        && i + 1 < codewords.Length && codewords[i + 1] >= 48 && codewords[i + 1] <= 57)
                    {
                        // Example: '4' then '7' (52, 55) give 130 + 40 + 7 = 177, and i is
                        // advanced past the second digit.
                        byte pairValue = (byte)(130 + ((codewords[i] - 48) * 10) + (codewords[i + 1] - 48));
                        memoryStream.WriteByte(pairValue);
                        i++;
                        byteWritten = true;
                    }
                    if (!byteWritten)
                    {
                        memoryStream.WriteByte((byte)(codewords[i] + 1));
                    }
                }
                else
                {
                    // Example: byte 200 is written as 235 then 73.
                    memoryStream.WriteByte(235);
                    memoryStream.WriteByte((byte)(codewords[i] - 128 + 1));
                }
            }
            return memoryStream.ToArray();
        }
    }
}
