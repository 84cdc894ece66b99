using System;
using System.IO;

namespace Mivoza.Pdf.Core.Filters
{
    /// <summary>
    /// Encodes a 1-bit image with CCITT Group 4 (T.6) two-dimensional coding, as read by the
    /// CCITTFaxDecode filter with K = -1 and BlackIs1 = false. The input rows are packed 8 pixels a
    /// byte, each row starting on a byte; when blackIs1 is set, a 1 bit in the input is black,
    /// otherwise a 0 bit is black.
    /// </summary>
    internal class CcittEncoder
    {
        // Codes as (bits, length), from ITU-T T.4 tables 2 and 3.
        private static readonly int[,] WhiteTerminating =
        {
            {0x35,8},{0x7,6},{0x7,4},{0x8,4},{0xB,4},{0xC,4},{0xE,4},{0xF,4},{0x13,5},{0x14,5},{0x7,5},{0x8,5},{0x8,6},{0x3,6},{0x34,6},{0x35,6},
            {0x2A,6},{0x2B,6},{0x27,7},{0xC,7},{0x8,7},{0x17,7},{0x3,7},{0x4,7},{0x28,7},{0x2B,7},{0x13,7},{0x24,7},{0x18,7},{0x2,8},{0x3,8},{0x1A,8},
            {0x1B,8},{0x12,8},{0x13,8},{0x14,8},{0x15,8},{0x16,8},{0x17,8},{0x28,8},{0x29,8},{0x2A,8},{0x2B,8},{0x2C,8},{0x2D,8},{0x4,8},{0x5,8},{0xA,8},
            {0xB,8},{0x52,8},{0x53,8},{0x54,8},{0x55,8},{0x24,8},{0x25,8},{0x58,8},{0x59,8},{0x5A,8},{0x5B,8},{0x4A,8},{0x4B,8},{0x32,8},{0x33,8},{0x34,8}
        };

        private static readonly int[,] WhiteMakeUp =
        {
            {0x1B,5},{0x12,5},{0x17,6},{0x37,7},{0x36,8},{0x37,8},{0x64,8},{0x65,8},{0x68,8},{0x67,8},{0xCC,9},{0xCD,9},{0xD2,9},{0xD3,9},
            {0xD4,9},{0xD5,9},{0xD6,9},{0xD7,9},{0xD8,9},{0xD9,9},{0xDA,9},{0xDB,9},{0x98,9},{0x99,9},{0x9A,9},{0x18,6},{0x9B,9}
        };

        private static readonly int[,] BlackTerminating =
        {
            {0x37,10},{0x2,3},{0x3,2},{0x2,2},{0x3,3},{0x3,4},{0x2,4},{0x3,5},{0x5,6},{0x4,6},{0x4,7},{0x5,7},{0x7,7},{0x4,8},{0x7,8},{0x18,9},
            {0x17,10},{0x18,10},{0x8,10},{0x67,11},{0x68,11},{0x6C,11},{0x37,11},{0x28,11},{0x17,11},{0x18,11},{0xCA,12},{0xCB,12},{0xCC,12},{0xCD,12},{0x68,12},{0x69,12},
            {0x6A,12},{0x6B,12},{0xD2,12},{0xD3,12},{0xD4,12},{0xD5,12},{0xD6,12},{0xD7,12},{0x6C,12},{0x6D,12},{0xDA,12},{0xDB,12},{0x54,12},{0x55,12},{0x56,12},{0x57,12},
            {0x64,12},{0x65,12},{0x52,12},{0x53,12},{0x24,12},{0x37,12},{0x38,12},{0x27,12},{0x28,12},{0x58,12},{0x59,12},{0x2B,12},{0x2C,12},{0x5A,12},{0x66,12},{0x67,12}
        };

        private static readonly int[,] BlackMakeUp =
        {
            {0xF,10},{0xC8,12},{0xC9,12},{0x5B,12},{0x33,12},{0x34,12},{0x35,12},{0x6C,13},{0x6D,13},{0x4A,13},{0x4B,13},{0x4C,13},{0x4D,13},{0x72,13},
            {0x73,13},{0x74,13},{0x75,13},{0x76,13},{0x77,13},{0x52,13},{0x53,13},{0x54,13},{0x55,13},{0x5A,13},{0x5B,13},{0x64,13},{0x65,13}
        };

        // Make-up codes for 1792 to 2560, shared by both colours.
        private static readonly int[,] ExtendedMakeUp =
        {
            {0x8,11},{0xC,11},{0xD,11},{0x12,12},{0x13,12},{0x14,12},{0x15,12},{0x16,12},{0x17,12},{0x1C,12},{0x1D,12},{0x1E,12},{0x1F,12}
        };

        // Vertical mode codes for a1 - b1 = -3 .. 3.
        private static readonly int[,] Vertical =
        {
            {0x2,7},{0x2,6},{0x2,3},{0x1,1},{0x3,3},{0x3,6},{0x3,7}
        };

        private readonly int width;
        private readonly int height;
        private readonly Stream input;
        private readonly bool blackIs1;
        private PdfBlockStream output;
        private int bitBuffer;
        private int bitCount;

        internal CcittEncoder(int width, int height, Stream input, bool blackIs1)
        {
            this.width = width;
            this.height = height;
            this.input = input;
            this.blackIs1 = blackIs1;
        }

        /// <summary>
        /// Encodes all rows and returns the coded data, ended by EOFB and padded to a byte.
        /// </summary>
        internal PdfStream Encode()
        {
            output = new PdfBlockStream();
            bitBuffer = 0;
            bitCount = 0;
            int rowBytes = (width + 7) / 8;
            byte[] row = new byte[rowBytes];
            bool[] reference = new bool[width];
            bool[] coding = new bool[width];
            for (int y = 0; y < height; y++)
            {
                int read = 0;
                while (read < rowBytes)
                {
                    int n = input.Read(row, read, rowBytes - read);
                    if (n <= 0)
                    {
                        break;
                    }
                    read += n;
                }
                for (int i = read; i < rowBytes; i++)
                {
                    row[i] = blackIs1 ? (byte)0 : (byte)0xFF;
                }
                for (int x = 0; x < width; x++)
                {
                    bool bit = (row[x >> 3] & (0x80 >> (x & 7))) != 0;
                    coding[x] = bit == blackIs1; // true is black
                }
                EncodeRow(coding, reference);
                bool[] swap = reference;
                reference = coding;
                coding = swap;
            }
            // EOFB: two EOL codes.
            PutBits(0x1, 12);
            PutBits(0x1, 12);
            if (bitCount > 0)
            {
                output.WriteByte((byte)(bitBuffer << (8 - bitCount)));
                bitCount = 0;
            }
            output.Position = 0;
            return output;
        }

        private void EncodeRow(bool[] line, bool[] reference)
        {
            int a0 = -1;
            bool color = false; // colour of a0, white at the start
            while (a0 < width)
            {
                int a1 = FindChange(line, a0 + 1);
                // b1 is the first changing element on the reference line right of a0 whose colour
                // is the opposite of a0's colour; b2 is the next one.
                int b1 = FindChange(reference, a0 + 1);
                while (b1 < width && ColorAt(reference, b1) == color)
                {
                    b1 = FindChange(reference, b1 + 1);
                }
                int b2 = FindChange(reference, b1 + 1);
                if (b2 < a1)
                {
                    PutBits(0x1, 4); // pass mode
                    a0 = b2;
                }
                else if (Math.Abs(a1 - b1) <= 3)
                {
                    int d = a1 - b1 + 3;
                    PutBits(Vertical[d, 0], Vertical[d, 1]);
                    a0 = a1;
                    color = !color;
                }
                else
                {
                    int a2 = FindChange(line, a1 + 1);
                    PutBits(0x1, 3); // horizontal mode
                    PutRun(a1 - Math.Max(a0, 0), color);
                    PutRun(a2 - a1, !color);
                    a0 = a2;
                }
            }
        }

        private bool ColorAt(bool[] line, int x)
        {
            return x >= 0 && x < width && line[x];
        }

        /// <summary>
        /// The first changing element at or right of start (a pixel whose colour differs from the
        /// one before it, the pixel before the line being white), or width when there is none.
        /// </summary>
        private int FindChange(bool[] line, int start)
        {
            int i = Math.Max(start, 0);
            while (i < width && line[i] == ColorAt(line, i - 1))
            {
                i++;
            }
            return Math.Min(i, width);
        }

        private void PutRun(int run, bool black)
        {
            int[,] terminating = black ? BlackTerminating : WhiteTerminating;
            int[,] makeUp = black ? BlackMakeUp : WhiteMakeUp;
            while (run >= 2560)
            {
                PutBits(ExtendedMakeUp[12, 0], ExtendedMakeUp[12, 1]);
                run -= 2560;
            }
            if (run >= 1792)
            {
                int index = run / 64 - 28;
                PutBits(ExtendedMakeUp[index, 0], ExtendedMakeUp[index, 1]);
                run -= (index + 28) * 64;
            }
            else if (run >= 64)
            {
                int index = run / 64 - 1;
                PutBits(makeUp[index, 0], makeUp[index, 1]);
                run -= (index + 1) * 64;
            }
            PutBits(terminating[run, 0], terminating[run, 1]);
        }

        private void PutBits(int bits, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                bitBuffer = (bitBuffer << 1) | ((bits >> i) & 1);
                bitCount++;
                if (bitCount == 8)
                {
                    output.WriteByte((byte)bitBuffer);
                    bitBuffer = 0;
                    bitCount = 0;
                }
            }
        }
    }
}
