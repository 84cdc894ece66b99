using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A simple, fast array of bits, represented compactly by an array of 32-bit
	/// ints.
	/// </summary>
	internal sealed class PackedBitArray
	{
		// bits are represented using an integer array
		internal int[] Bits;

        // the number of bits in this bit array
        internal int Size;

        /// <summary>
        /// Size must be at least 1, and all bits start cleared.
        /// </summary>
        internal PackedBitArray(int size)
        {
            if (size < 1)
            {
                throw new ArgumentException("Array size must be greater than 1.");
            }
            this.Size = size;
            //initializes all values to be false by default
            this.Bits = MakeArray(size);
        }

        internal int GetSize()
        {
            return this.Size;
        }

        internal bool Get(int index)
        {
            // Bit index maps to word index >> 5 and bit index & 31, lowest bit first. For example,
            // index 37 is word 1, bit 5.
            return (this.Bits[index >> 5] & (1 << (index & 0x1F))) != 0;
        }

        // Sets a bit.
        internal void Set(int index)
        {
            this.Bits[index >> 5] |= 1 << (index & 0x1F);
        }

        internal void Flip(int index)
        {
            this.Bits[index >> 5] ^= 1 << (index & 0x1F);
        }

        // Sets a block of 32 bits, starting at bit index.
        internal void SetBulk(int index, int newBits)
        {
            // Overwrites the whole 32-bit word holding index, so bits of that word below index are
            // replaced as well.
            this.Bits[index >> 5] = newBits;
        }

        internal void Clear()
        {
            for (int i = Bits.Length, j = 0; j < i; j++)
            {
                Bits[j] = 0;
            }
        }

        /// <summary>
        /// True when every bit in [start, end) equals value. An empty range returns true, and end
        /// &lt; start throws.
        /// </summary>
        internal bool IsRange(int start, int end, bool value)
        {
            if (end < start)
            {
                throw new ArgumentException();
            }
            if (end == start)
            {
                return true;
            }
            end--; // [start, end] instead of [start, end)

            int firstInt = start >> 5;
            int lastInt = end >> 5;
            for (int o = firstInt; o <= lastInt; o++)
            {
                int firstBit = o > firstInt ? 0 : start & 0x1F;
                int lastBit = o < lastInt ? 31 : end & 0x1F;
                int mask;
                if (firstBit == 0 && lastBit == 31)
                {
                    // -1 sets all 32 bits, so the whole word is compared.
                    mask = -1;
                }
                else
                {
                    mask = 0;
                    for (int i = firstBit; i <= lastBit; i++)
                    {
                        mask |= 1 << i;
                    }
                }

                // Return false if we're looking for 1s and the masked bits[o] isn't all 1s (that is,
                // equals the mask, or we're looking for 0s and the masked portion is not all 0s
                if ((this.Bits[o] & mask) != (value ? mask : 0))
                {
                    return false;
                }
            }
            return true;
        }

        internal int[] GetBitArray()
        {
            // Returns the live array, so changes to it affect this bit array.
            return Bits;
        }

        // Reverses the order of the bits in the bit array.
        internal void Reverse()
        {
            int[] newBits = new int[Bits.Length];
            // Bit j takes the value of bit size - 1 - j. Padding bits past size end up cleared.
            for (int i = Size, j = 0; j < i; j++)
            {
                if (Get(i - j - 1))
                {
                    newBits[j >> 5] |= 1 << (j & 0x1F);
                }
            }
            Bits = newBits;
        }

        private static int[] MakeArray(int size)
        {
            // Rounds up to whole 32-bit words; for example, 33 bits need 2 words.
            int arraySize = size >> 5;
            if ((size & 0x1F) != 0)
            {
                arraySize++;
            }

            return new int[arraySize];
        }

        /// <summary>
        /// A string representation of this bit array. New lines are not appended so we can be testable on different platforms.
        /// </summary>
        public string ToBitString()
        {
            StringBuilder result = new StringBuilder(Size);
            for (int i = 0; i < Size; i++)
            {
                // A space goes before each group of 8 bits, including the first.
                if ((i & 0x07) == 0)
                {
                    result.Append(' ');
                }
                result.Append(Get(i) ? 'X' : '.');
            }
            return result.ToString();
        }
    }
}
