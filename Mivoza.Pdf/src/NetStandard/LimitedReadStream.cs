/*
 * Lets a caller read at most a fixed number of bytes from another stream, starting where that
 * stream currently is, and then reports end of data. It is forward-only and read-only, so every
 * seek, length, position and write member throws.
 */
using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Reads at most a given number of bytes from a stream, starting at its current position
    /// (one strip of a TIFF image).
    /// </summary>
    internal class LimitedReadStream : Stream
    {
        private readonly Stream stream;
        /// <summary>
        /// Bytes still allowed, reduced by what the inner stream actually returns, not by what was
        /// asked for.
        /// </summary>
        private long remaining;

        internal LimitedReadStream(Stream stream, long length)
        {
            // The inner stream is not owned; Dispose is not overridden, so disposing this wrapper
            // leaves the inner stream open.
            this.stream = stream;
            remaining = length;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Once the limit is used up the inner stream is not touched again, so it stays
            // positioned just after the limited range.
            if (remaining <= 0)
            {
                return 0;
            }
            // The minimum fits in int because count is an int; with 10 bytes remaining and count
            // 4096, at most 10 bytes are read.
            int read = stream.Read(buffer, offset, (int)Math.Min(count, remaining));
            // A negative return from the inner stream is not allowed to raise the remaining count.
            remaining -= Math.Max(read, 0);
            return read;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
