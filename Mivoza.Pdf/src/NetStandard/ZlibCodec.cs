using System;
using System.IO;
using System.IO.Compression;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A push-style zlib codec in the manner of a z_stream: the caller sets the input buffer
    /// (address, from previousAddress, outputMap bytes available) and the output buffer
    /// (variableEnabled, from parentContainer, idHandle bytes free), then calls Deflate
    /// (deflate) or Inflate (inflate). The work is done by System.IO.Compression; output that
    /// does not fit is kept for the next call. Results: 0 ok, 1 end of stream.
    /// </summary>
    internal class ZlibCodec
    {
        private const int StatusOk = 0;
        private const int StatusStreamEnd = 1;

        internal byte[] InputBuffer;
        internal int InputOffset;
        internal int InputCount;
        internal byte[] OutputBuffer;
        internal int OutputOffset;
        internal int OutputCount;
        internal ClientSerializer captionAvailable;

        private MemoryStream produced = new MemoryStream();
        private int producedRead;
        private Stream compressor;
        private FeedStream compressedInput;
        private Stream decompressor;
        private bool finished;

        /// <summary>
        /// Prepares decompression of zlib data (raw deflate data when zlibHeader is false).
        /// </summary>
        internal int InitInflate(bool zlibHeader)
        {
            compressedInput = new FeedStream();
            decompressor = zlibHeader
                ? (Stream)new ZLibStream(compressedInput, CompressionMode.Decompress, true)
                : new DeflateStream(compressedInput, CompressionMode.Decompress, true);
            return StatusOk;
        }

        /// <summary>
        /// Prepares compression to zlib data (raw deflate data when zlibHeader is false).
        /// </summary>
        internal int InitDeflate(FlateCompressionLevel level, bool zlibHeader)
        {
            compressor = zlibHeader
                ? (Stream)new ZLibStream(produced, CompressionLevel.Optimal, true)
                : new DeflateStream(produced, CompressionLevel.Optimal, true);
            return StatusOk;
        }

        /// <summary>
        /// Compresses all available input; flush Finish (variableEnabled) ends the data.
        /// </summary>
        internal int Deflate(FlushMode flush)
        {
            if (InputCount > 0 && !finished)
            {
                compressor.Write(InputBuffer, InputOffset, InputCount);
                InputOffset += InputCount;
                InputCount = 0;
            }
            if (flush == FlushMode.Finish && !finished)
            {
                compressor.Dispose();
                finished = true;
            }
            else if (flush != FlushMode.NoFlush && !finished)
            {
                compressor.Flush();
            }
            DeliverOutput();
            return finished && producedRead == produced.Length ? StatusStreamEnd : StatusOk;
        }

        /// <summary>
        /// Decompresses all available input.
        /// </summary>
        internal int Inflate(FlushMode flush)
        {
            if (InputCount > 0)
            {
                compressedInput.Append(InputBuffer, InputOffset, InputCount);
                InputOffset += InputCount;
                InputCount = 0;
            }
            if (!finished)
            {
                byte[] buffer = new byte[16384];
                try
                {
                    int read;
                    long position = produced.Position;
                    produced.Seek(0, SeekOrigin.End);
                    while ((read = decompressor.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        produced.Write(buffer, 0, read);
                    }
                    produced.Position = position;
                }
                catch (InvalidDataException)
                {
                    finished = true;
                }
            }
            DeliverOutput();
            return StatusOk;
        }

        /// <summary>
        /// Ends compression.
        /// </summary>
        internal int EndDeflate()
        {
            if (compressor != null && !finished)
            {
                compressor.Dispose();
                finished = true;
            }
            return StatusOk;
        }

        /// <summary>
        /// Ends decompression.
        /// </summary>
        internal int EndInflate()
        {
            if (decompressor != null)
            {
                decompressor.Dispose();
            }
            finished = true;
            return StatusOk;
        }

        /// <summary>
        /// Copies produced bytes into the output buffer as far as it has room.
        /// </summary>
        private void DeliverOutput()
        {
            int available = (int)(produced.Length - producedRead);
            int count = Math.Min(available, OutputCount);
            if (count > 0)
            {
                Buffer.BlockCopy(produced.GetBuffer(), producedRead, OutputBuffer, OutputOffset, count);
                producedRead += count;
                OutputOffset += count;
                OutputCount -= count;
            }
            if (producedRead == produced.Length && producedRead > 0)
            {
                produced.SetLength(0);
                producedRead = 0;
            }
        }

        /// <summary>
        /// Input for the decompressor that grows as data is pushed; reading past the end returns 0
        /// until more arrives.
        /// </summary>
        private class FeedStream : Stream
        {
            private MemoryStream data = new MemoryStream();
            private long readPosition;

            internal void Append(byte[] buffer, int offset, int count)
            {
                data.Seek(0, SeekOrigin.End);
                data.Write(buffer, offset, count);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read = (int)Math.Min(count, data.Length - readPosition);
                if (read > 0)
                {
                    Buffer.BlockCopy(data.GetBuffer(), (int)readPosition, buffer, offset, read);
                    readPosition += read;
                }
                if (readPosition == data.Length)
                {
                    data.SetLength(0);
                    readPosition = 0;
                }
                return read;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
