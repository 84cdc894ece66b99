/*
 * Keeps the stream's bytes in one array with a separate length and position, and serves peek, read
 * and write calls from it. Writes grow the array, at least doubling it, and push Length out to the
 * furthest byte written. Buffer exposes the raw array, and its bytes past Length are not stream
 * content.
 */
using System;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// An in-memory stream whose buffer can be read directly (Buffer may be longer than Length).
    /// </summary>
    internal class PdfMemoryStream : PdfStream
    {
        private byte[] buffer;
        private long length;
        private long position;

        /// <summary>
        /// An empty stream with room for capacity bytes.
        /// </summary>
        internal PdfMemoryStream(int capacity)
        {
            // Capacity is raised to at least 16, so a zero or negative request still gives
            // EnsureCapacity an array it can double.
            buffer = new byte[Math.Max(capacity, 16)];
        }

        /// <summary>
        /// A stream over data (the array is used, not copied).
        /// </summary>
        internal PdfMemoryStream(byte[] data)
        {
            // Changes that callers later make to data show up in the stream, until a write
            // outgrows it and moves the stream to a new array.
            buffer = data;
            length = data.Length;
        }

        /// <summary>
        /// The underlying buffer.
        /// </summary>
        internal byte[] Buffer
        {
            get
            {
                return buffer;
            }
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
                // Negative values clamp to zero. A value past Length is kept, and reads there
                // return -1 or 0 until a write extends the stream.
                position = value < 0 ? 0 : value;
            }
        }

        public override int Peek()
        {
            return position < length ? buffer[position] : -1;
        }

        public override int ReadByte()
        {
            return position < length ? buffer[position++] : -1;
        }

        public override int Read(byte[] destination, int offset, int count)
        {
            // Copies only the bytes that remain: length 10, position 7 and count 5 copy 3. A
            // position past length gives a negative difference, which Max turns into 0.
            int read = (int)Math.Max(0, Math.Min(count, length - position));
            System.Buffer.BlockCopy(buffer, (int)position, destination, offset, read);
            position += read;
            return read;
        }

        public override void Write(byte[] source, int offset, int count)
        {
            EnsureCapacity(position + count);
            System.Buffer.BlockCopy(source, offset, buffer, (int)position, count);
            position += count;
            if (position > length)
            {
                length = position;
            }
        }

        public override void WriteByte(byte value)
        {
            EnsureCapacity(position + 1);
            buffer[position++] = value;
            if (position > length)
            {
                length = position;
            }
        }

        public override void SetLength(long value)
        {
            EnsureCapacity(value);
            if (value > length)
            {
                // Only growth clears bytes, so an extended range reads as zeros. Shrinking leaves
                // the old bytes in the array and does not move Position.
                Array.Clear(buffer, (int)length, (int)(value - length));
            }
            length = value;
        }

        private void EnsureCapacity(long size)
        {
            if (size > buffer.Length)
            {
                // Grows to the larger of the request and double the current size: a 16-byte array
                // that needs 20 becomes 32, and one that needs 100 becomes 100. Only the first
                // length bytes are carried over.
                byte[] grown = new byte[Math.Max(size, buffer.Length * 2L)];
                System.Buffer.BlockCopy(buffer, 0, grown, 0, (int)length);
                buffer = grown;
            }
        }
    }
}
