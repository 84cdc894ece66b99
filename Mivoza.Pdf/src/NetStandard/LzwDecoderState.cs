/*
 * Holds the LZW decoder's shared state. It has a table of 8192 entries, each created up front so
 * every slot holds an object before use, and a 4097-byte stack for expanding one string. It also
 * keeps the width, codes and end-of-data flag that LzwFilter primes and reads.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    internal class LzwDecoderState
    {
        internal LzwDecoderState()
        {
            Table = new LzwTableEntry[1 << 13];

            for (int i = 0; i < Table.Length; i++)
            {
                Table[i] = new LzwTableEntry();
            }

            Stack = new byte[4096 + 1];
        }

        internal bool EndOfData { get; set; }

        internal int EarlyChange { get; set; }

        internal int BitCount { get; set; }

        internal int CurrentCode { get; set; }

        internal int OldCode { get; set; }

        internal int NextCode { get; set; }

        internal LzwTableEntry[] Table { get; }

        internal byte[] Stack { get; }

        internal int StackPosition { get; set; }

        internal int StackLength { get; set; }
    }
}
