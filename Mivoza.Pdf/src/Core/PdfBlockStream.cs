using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// A growable in-memory stream that keeps its data in fixed-size blocks, so large content
    /// never needs one big contiguous buffer.
    /// </summary>
    public class PdfBlockStream : PdfStream
    {
        private const int BlockSize = 65536;

        private List<byte[]> blocks = new List<byte[]>();
        private long length;
        private long position;

        /// <summary>
        /// Initializes a new empty instance of the PdfBlockStream class.
        /// </summary>
        public PdfBlockStream()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfBlockStream class holding a copy of data.
        /// </summary>
        public PdfBlockStream(byte[] data)
        {
            Write(data, 0, data.Length);
            position = 0;
        }

        public override long Length
        {
            get
            {
                return length;
            }
        }

        public override long Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value < 0 ? 0 : value;
            }
        }

        public override int Peek()
        {
            if (position >= length)
            {
                return -1;
            }
            return blocks[(int)(position / BlockSize)][position % BlockSize];
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count && position < length)
            {
                int block = (int)(position / BlockSize);
                int blockOffset = (int)(position % BlockSize);
                int chunk = (int)Math.Min(Math.Min(BlockSize - blockOffset, count - read), length - position);
                Buffer.BlockCopy(blocks[block], blockOffset, buffer, offset + read, chunk);
                read += chunk;
                position += chunk;
            }
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            EnsureCapacity(position + count);
            while (count > 0)
            {
                int block = (int)(position / BlockSize);
                int blockOffset = (int)(position % BlockSize);
                int chunk = Math.Min(BlockSize - blockOffset, count);
                Buffer.BlockCopy(buffer, offset, blocks[block], blockOffset, chunk);
                offset += chunk;
                count -= chunk;
                position += chunk;
            }
            if (position > length)
            {
                length = position;
            }
        }

        public override void WriteByte(byte value)
        {
            EnsureCapacity(position + 1);
            blocks[(int)(position / BlockSize)][position % BlockSize] = value;
            position++;
            if (position > length)
            {
                length = position;
            }
        }

        /// <summary>
        /// Cuts or extends the data; bytes added by extending are zero.
        /// </summary>
        public override void SetLength(long value)
        {
            if (value < length)
            {
                // Clear the cut-off tail of the last kept block, so a later extension reads zeros.
                for (long i = value; i < length && i % BlockSize != 0; i++)
                {
                    blocks[(int)(i / BlockSize)][i % BlockSize] = 0;
                }
                int keptBlocks = (int)((value + BlockSize - 1) / BlockSize);
                blocks.RemoveRange(keptBlocks, blocks.Count - keptBlocks);
            }
            else
            {
                EnsureCapacity(value);
            }
            length = value;
            if (position > length)
            {
                position = length;
            }
        }

        /// <summary>
        /// Returns a copy of the whole content.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] data = new byte[length];
            long copied = 0;
            for (int i = 0; copied < length; i++)
            {
                int chunk = (int)Math.Min(BlockSize, length - copied);
                Buffer.BlockCopy(blocks[i], 0, data, (int)copied, chunk);
                copied += chunk;
            }
            return data;
        }

        public override void WriteTo(Stream stream)
        {
            long written = 0;
            for (int i = 0; written < length; i++)
            {
                int chunk = (int)Math.Min(BlockSize, length - written);
                stream.Write(blocks[i], 0, chunk);
                written += chunk;
            }
        }

        public override PdfStream Clone()
        {
            PdfBlockStream copy = new PdfBlockStream();
            for (int i = 0; i < blocks.Count; i++)
            {
                copy.blocks.Add((byte[])blocks[i].Clone());
            }
            copy.length = length;
            copy.position = position;
            return copy;
        }

        /// <summary>
        /// Appends the rest of source, from its current position, at the current position.
        /// </summary>
        internal void AppendFrom(Stream source)
        {
            source.CopyTo(this);
        }

        /// <summary>
        /// Returns the whole content Flate-compressed in a new stream.
        /// </summary>
        internal PdfBlockStream Compress()
        {
            long position = this.position;
            this.position = 0;
            PdfBlockStream compressed = Filter.Compress(this);
            this.position = position;
            return compressed;
        }

        private void EnsureCapacity(long size)
        {
            while ((long)blocks.Count * BlockSize < size)
            {
                blocks.Add(new byte[BlockSize]);
            }
        }
    }
}
