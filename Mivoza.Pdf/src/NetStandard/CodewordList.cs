using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A growable array of codewords.
	/// </summary>
	internal sealed class CodewordList
	{

		// The minimum capacity of the codewords array when it is grown.
		const int MinimumCapacity = 32;

		private byte[] codewords;
		private int count;

        internal CodewordList()
		{
			// The array stays null until the first add allocates it.
			codewords = null;
			count = 0;
		}

        /// <summary>
        /// Holds size zero codewords, all counted as present.
        /// </summary>
        internal CodewordList(int size)
		{
			codewords = new byte[size];
			count = size;
		}

        internal CodewordList(byte[] codewords)
		{
			// Wraps the given array without copying it, so later changes to it show through here.
			this.codewords = codewords;
			count = this.codewords.Length;
		}

        /// <summary>
        /// Gets the codeword (Integer representation) at a specified position in the codewords array.
        /// </summary>
        /// <param name="position">position of the codeword to get.</param>
        /// <returns></returns>
		internal int Get(int position)
		{
			// Masking gives the unsigned value 0..255.
			return codewords[position] & 0xFF;
		}

        /// <summary>
        /// Sets the value of the codeword (Integer representation) at a specified position in the codewords array.
        /// </summary>
        /// <param name="position">position where the value will be sets.</param>
        /// <param name="value">value to set.</param>
        internal void Set(int position, int value)
		{
			// Only the low 8 bits of value are stored.
			this.codewords[position] = (byte)value;
        }

        // Gets the number of codewords.
        internal int Size()
		{
			return count;
		}

        internal bool IsEmpty()
        {
            return count == 0;
        }

        // Adds a codeword in integer form to the codewords array.  The array is
        // automatically grown when it is full.
        internal void Add(int codeword)
		{
			// The count == 0 check also covers the null array. The array grows to the larger of 32
			// and twice the count.
			if (this.count == 0 || this.count >= this.codewords.Length)
			{
				int newSize = Math.Max(MinimumCapacity, this.count << 1);
				EnsureCapacity(newSize);
			}
			this.codewords[this.count] = (byte)codeword;
			this.count++;
		}

        internal void EnsureCapacity(int capacity)
		{
			if (this.codewords == null || this.codewords.Length < capacity)
			{
				byte[] newCodewords = new byte[capacity];
				if (this.codewords != null)
				{
					Array.Copy(this.codewords, 0, newCodewords, 0, this.codewords.Length);
				}
				this.codewords = newCodewords;
			}
		}

        /// <summary>
        /// Sets a sequence of codewords, starting at a specified position,
        /// with a specified number of codewords.  As it name implies,
        /// this method overwrites the current sequence of codewords
        /// contained in the codewords array.
        /// </summary>
        /// <param name="source">The codewords array from where the <c>codewords</c>
        /// will be set.</param>
        /// <param name="start">Starting position from where the codewords will be set.</param>
        /// <param name="length">The number of codewords to set.</param>
        internal void Set(byte[] source, int start, int length)
		{
			// Replaces the array with a new one of exactly length codewords copied from source;
			// earlier contents and spare capacity are dropped.
			this.codewords = new byte[length];
			this.count = length;
			for (int i = 0; i < length; i++)
			{
				this.codewords[i] = source[start + i];
			}
        }
    }
}
