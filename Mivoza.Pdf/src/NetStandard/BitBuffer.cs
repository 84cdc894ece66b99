/*
 * Grows a sequence of bits packed most significant bit first into a byte array, so bit 7 of byte 0
 * holds bit 0. Bits are appended singly, as the low bits of an int, or from another buffer. They
 * are read back singly, as a string of '0' and '1', or as the raw array, and can be XORed in place
 * with another buffer.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    internal sealed class BitBuffer
	{
		/// <summary>
		/// Number of bits written; the array may hold more bytes than (size + 7) / 8.
		/// </summary>
		private int size;
		private byte[] bytes;
		const int DefaultCapacity = 32;

        internal BitBuffer()
		{
			this.size = 0;
			this.bytes = new byte[DefaultCapacity];
		}

		internal int GetBit(int index)
		{
			if (index < 0 || index >= this.size)
			{
				throw new IndexOutOfRangeException("index");
			}

			// Index 10, for example, reads byte 1 shifted right by 7 - 2 = 5.
			return (bytes[index >> 3] & 0xFF) >> (7 - (index % 8)) & 0x01;
		}

		internal int GetSize()
		{
			return size;
		}

		internal int GetSizeInBytes()
		{
			return (size + 7) >> 3;
		}

		internal void AppendBit(int bit)
		{
			if (bit != 0 && bit != 1)
			{
				throw new ArgumentOutOfRangeException("bit");
			}

			// At a byte boundary AppendByte reserves a zeroed byte, growing the array if needed,
			// and size is set back by 8 so that only the one new bit is counted. For example, bit
			// 1 at size 3 ORs 1 << 4 into byte 0.
			int bitOffset = this.size % 8;
			if (bitOffset == 0)
			{
                AppendByte(0);
				this.size -= 8;
            }
            bytes[this.size >> 3] |= (byte)(bit << (7 - bitOffset));
			this.size++;
		}

        internal void AppendBits(int value, int numberOfBits)
		{
			if (numberOfBits < 0 || numberOfBits > DefaultCapacity)
			{
				throw new ArgumentOutOfRangeException("numberOfBits");
			}

            // Writes the low numberOfBits of value from the most significant down, as whole bytes
            // while aligned; for example, 0x1A5 with 9 bits at size 0 appends byte 0xD2 and then
            // bit 1.
            for (int i = numberOfBits; i > 0;)
			{
				if (this.size % 8 == 0 && i >= 8)
				{
                    int byteValue = (value >> (i - 8)) & 0xFF;
                    AppendByte(byteValue);
					i -= 8;
				}
				else
				{
					int data = (value >> (i - 1)) & 0x01;
					AppendBit(data);
					i--;
				}
			}
		}

        internal void AppendBitBuffer(BitBuffer other)
		{
			int otherSize = other.GetSize();
			for (int i = 0; i < otherSize; i++)
			{
				AppendBit(other.GetBit(i));
			}
		}

        internal void Xor(BitBuffer other)
		{
			int bitCount = this.size;
			// Only the bytes holding this buffer's bits are XORed, including any padding bits in
			// the last byte; other must have at least as many bytes.
			int num_bytes = (bitCount + 7) >> 3;
			for (int i = 0; i < num_bytes; i++)
			{
				this.bytes[i] ^= other.bytes[i];
			}
		}

        public string ToBitString()
		{
			StringBuilder result = new StringBuilder(this.size);
			for (int i = 0; i < this.size; i++)
			{
				if (GetBit(i) == 0)
				{
					result.Append('0');
				}
				else if (GetBit(i) == 1)
				{
					result.Append('1');
				}
			}
			return result.ToString();
		}

        internal byte[] GetBytes()
		{
			// Returns the live backing array, whose length is the capacity, not GetSizeInBytes.
			return this.bytes;
		}

        private void AppendByte(int value)
        {
            // Called only when size is a multiple of 8; a full array doubles, for example from 32
            // to 64 bytes.
            if ((this.size >> 3) == bytes.Length)
            {
                byte[] newBytes = new byte[this.bytes.Length << 1];
                Array.Copy(this.bytes, 0, newBytes, 0, this.bytes.Length);
                this.bytes = newBytes;
            }
            this.bytes[this.size >> 3] = (byte)value;
            this.size += 8;
        }
    }
}
