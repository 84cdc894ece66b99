/*
 * Serves a PDF file's bytes from a seekable source through a 64 KB window, and keeps its own read
 * position apart from the source's. Peek and Read first call Fill, which reloads the window from
 * the current position whenever that position falls outside it. The stream is read-only, so Write
 * and SetLength throw.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Read access to the bytes of a PDF file through a read buffer, so the parser can read byte
    /// by byte, peek and seek cheaply. The source stream is read from offset 0.
    /// </summary>
    internal class BufferedReadStream : PdfStream
    {
        private const int BufferSize = 65536;

        private Stream source;
        private byte[] buffer = new byte[BufferSize];
        /// <summary>
        /// bufferStart and bufferLength give the source offset and size of the bytes held in
        /// buffer.
        /// </summary>
        private long bufferStart;
        private int bufferLength;
        private long position;

        internal BufferedReadStream(Stream source)
        {
            this.source = source;
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override long Length
        {
            get
            {
                return source.Length;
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
                // A negative position is clamped to 0. A position past the end is kept, and there
                // Peek returns -1 and Read returns 0.
                position = value < 0 ? 0 : value;
            }
        }

        public override int Peek()
        {
            if (!Fill())
            {
                return -1;
            }
            // Peek leaves the position where it is.
            return buffer[position - bufferStart];
        }

        public override int Read(byte[] destination, int offset, int count)
        {
            int read = 0;
            while (read < count && Fill())
            {
                // Only the bytes left in the window are copied per pass. For example, with the
                // window at 0..65535, position 65000 and count 1000, the first pass copies 536
                // bytes and the next pass refills from 65536.
                int available = (int)(bufferStart + bufferLength - position);
                int chunk = Math.Min(available, count - read);
                Buffer.BlockCopy(buffer, (int)(position - bufferStart), destination, offset + read, chunk);
                read += chunk;
                position += chunk;
            }
            return read;
        }

        public override void Write(byte[] data, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Makes the buffer hold the byte at the current position; false at the end of the data.
        /// </summary>
        private bool Fill()
        {
            if (position >= bufferStart && position < bufferStart + bufferLength)
            {
                return true;
            }
            if (position >= source.Length)
            {
                return false;
            }
            // The new window starts exactly at position. The loop keeps reading until the buffer
            // is full or the source returns 0, so a short read leaves no gap.
            source.Position = position;
            bufferStart = position;
            bufferLength = 0;
            int read;
            while (bufferLength < buffer.Length && (read = source.Read(buffer, bufferLength, buffer.Length - bufferLength)) > 0)
            {
                bufferLength += read;
            }
            return bufferLength > 0;
        }
    }
}
