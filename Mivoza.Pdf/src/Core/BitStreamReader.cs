using System.IO;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Reads values of 1 to 32 bits from a stream, most significant bit first.
    /// </summary>
    public class BitStreamReader
    {
        private Stream stream;
        protected ulong bitBuffer;
        protected int bitCount;

        public BitStreamReader()
        {
        }

        public BitStreamReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Starts reading from stream.
        /// </summary>
        internal void Open(Stream stream)
        {
            this.stream = stream;
            Init();
        }

        /// <summary>
        /// Drops the bits read ahead.
        /// </summary>
        public void Init()
        {
            bitBuffer = 0;
            bitCount = 0;
        }

        /// <summary>
        /// Skips the rest of the current byte.
        /// </summary>
        public void ByteAlign()
        {
            bitCount -= bitCount % 8;
        }

        /// <summary>
        /// True when every bit has been read.
        /// </summary>
        public bool NoMoreData
        {
            get
            {
                return bitCount == 0 && stream.Position >= stream.Length;
            }
        }

        public bool MoreData
        {
            get
            {
                return !NoMoreData;
            }
        }

        /// <summary>
        /// Reads count bits; -1 when the stream ends first.
        /// </summary>
        public virtual int ReadBits(int count)
        {
            while (bitCount < count)
            {
                int b = stream.ReadByte();
                if (b == -1)
                {
                    return -1;
                }
                bitBuffer = (bitBuffer << 8) | (uint)b;
                bitCount += 8;
            }
            bitCount -= count;
            return (int)((bitBuffer >> bitCount) & ((1UL << count) - 1));
        }

        /// <summary>
        /// The stream read from.
        /// </summary>
        protected Stream Stream
        {
            get
            {
                return stream;
            }
        }
    }
}
