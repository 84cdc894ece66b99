/*
 * Streams data through a ZlibCodec in either direction over a base stream, using one 16384-byte
 * work buffer. In pull use, Read fills the caller's array by refilling the work buffer from the
 * base stream and running the codec. In push use, Write feeds the caller's bytes to the codec and
 * writes each filled chunk of the work buffer to the base stream. FlushInternal drives the codec
 * with Finish to emit what remains, and ReleaseAll ends the codec; the constructor creates the
 * codec at once through the Codec property.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Runs a compression codec over a base stream, either reading or writing through an internal buffer.
    /// </summary>
    internal class BufferedStreamCodec
    {
        /// <summary>
        /// Codec results: only StatusOk and StatusStreamEnd count as success in every loop below.
        /// </summary>
        private const int StatusOk = 0;
        private const int StatusStreamEnd = 1;
        private const int StatusBufferError = -5;

        private ZlibCodec _codec;
        private bool _endOfInput;
        private FlushMode _flushMode;
        private FlateCodecMode _mode;
        private FlateCompressionLevel _level;
        private byte[] _buffer;
        private Stream _stream;
        private ClientSerializer _options;
        private int _bufferSize = 16384;

        internal BufferedStreamCodec(Stream stream, FlateCodecMode mode, FlateCompressionLevel level)
        {
            _flushMode = FlushMode.NoFlush;
            this._stream = stream;
            this._mode = mode;
            this._level = level;
            Codec.InputCount = 0;
        }

        /// <summary>
        /// Created on first access and set up for inflate or deflate by the mode given to the
        /// constructor; the compression level applies only to deflate.
        /// </summary>
        private ZlibCodec Codec
        {
            get
            {
                if (_codec == null)
                {
                    _codec = new ZlibCodec();

                    if (_mode == FlateCodecMode.Decompress)
                    {
                        _codec.InitInflate(true);
                    }
                    else
                    {
                        _codec.captionAvailable = this._options;
                        _codec.InitDeflate(_level, true);
                    }
                }

                return _codec;
            }
        }

        /// <summary>
        /// Buffered work data array.
        /// </summary>
        private byte[] WorkBuffer
        {
            get
            {
                if (_buffer == null)
                {
                    _buffer = new byte[_bufferSize];
                }

                return _buffer;
            }
        }

        /// <summary>
        /// Reads data from the base stream and processes it into the destination array.
        /// </summary>
        /// <param name="buffer">Destination byte storage.</param>
        /// <param name="offset">First position to be written.</param>
        /// <param name="count">Size of data to be read.</param>
        /// <returns>
        ///   Size of data copied to output array.
        /// </returns>
        internal int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }

            // Deflate reads stop at once after the base stream has run out, while inflate reads
            // carry on into the codec.
            if (_endOfInput && _mode == 0)
            {
                return 0;
            }

            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            if (offset < buffer.GetLowerBound(0))
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            if ((offset + count) > buffer.GetLength(0))
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            int res = StatusOk;

            // Read uses the codec field directly and relies on the constructor having created it,
            // so it is not usable after ReleaseAll.
            _codec.OutputBuffer = buffer;
            _codec.OutputOffset = offset;
            _codec.OutputCount = count;
            _codec.InputBuffer = this.WorkBuffer;

            do
            {
                // The work buffer is refilled only after the codec has consumed all of it, and a
                // zero-byte read from the base stream marks the end of input.
                if (_codec.InputCount == 0 && !_endOfInput)
                {
                    _codec.InputOffset = 0;
                    _codec.InputCount = _stream.Read(_buffer, 0, _buffer.Length);

                    if (_codec.InputCount == 0)
                    {
                        _endOfInput = true;
                    }
                }

                // A mode value of zero selects Deflate, here and in Write, FlushInternal and
                // ReleaseAll.
                res = _mode == 0 ? _codec.Deflate(this._flushMode) : _codec.Inflate(this._flushMode);

                if (_endOfInput && res == StatusBufferError)
                {
                    return 0;
                }

                if ((res != StatusOk) && (res != StatusStreamEnd))
                {
                    return 0;
                }
                else if ((_endOfInput || res == StatusStreamEnd) && _codec.OutputCount == count)
                {
                    break;
                }
            } while (_codec.OutputCount > 0 && !_endOfInput && res == StatusOk);

            if (_codec.OutputCount > 0)
            {
                if (res == StatusOk)
                {
                    _ = _codec.InputCount;
                }

                // When the input has ended with room left in the caller's array, a Finish pass
                // writes the remaining compressed bytes into that room.
                if ((_endOfInput) && (_mode == 0))
                {
                    res = _codec.Deflate(FlushMode.Finish);
                    if ((res != StatusOk) && (res != StatusStreamEnd))
                    {
                        return 0;
                    }
                }
            }

            // The result is how many bytes were placed in the caller's array: a count of 100 with
            // 30 left unused returns 70.
            return count - _codec.OutputCount;
        }

        /// <summary>
        /// Processes the source data and writes the result to the base stream.
        /// </summary>
        internal int Write(byte[] buffer, int offset, int count)
        {
            if (count == 0)
            {
                return 0;
            }

            // Write goes through Codec, so it recreates and reinitializes the codec if ReleaseAll
            // has cleared it.
            Codec.InputBuffer = buffer;
            _codec.InputOffset = offset;
            _codec.InputCount = count;

            bool isEof = false;

            do
            {
                _codec.OutputBuffer = WorkBuffer;
                _codec.OutputOffset = 0;
                _codec.OutputCount = _buffer.Length;

                int res = _mode == 0 ? _codec.Deflate(this._flushMode) : _codec.Inflate(this._flushMode);

                if ((res != StatusOk) && (res != StatusStreamEnd))
                {
                    return 0;
                }

                _stream.Write(_buffer, 0, _buffer.Length - _codec.OutputCount);

                // Stops when all input is consumed and the last pass left spare output room, or
                // when a pass produced nothing; a pass that fills all 16384 bytes always loops
                // again.
                isEof = _codec.InputCount == 0 && _codec.OutputCount != 0 || _buffer.Length - _codec.OutputCount == 0;

            } while (!isEof);

            // Returns the number of input bytes still unconsumed, which is 0 when everything was
            // taken.
            return _codec.InputCount;
        }

        /// <summary>
        /// Flushes the work buffer if there is further data.
        /// </summary>
        internal void FlushInternal()
        {
            if (_codec == null)
            {
                return;
            }

            bool isEof = false;

            do
            {
                _codec.OutputBuffer = WorkBuffer;
                _codec.OutputOffset = 0;
                _codec.OutputCount = _buffer.Length;

                int res = _mode == 0 ? _codec.Deflate(FlushMode.Finish) : _codec.Inflate(FlushMode.Finish);

                if ((res != StatusStreamEnd) && (res != StatusOk))
                {
                    return;
                }

                // An empty pass writes nothing to the base stream, unlike in Write.
                if (_buffer.Length - _codec.OutputCount > 0)
                {
                    _stream.Write(_buffer, 0, _buffer.Length - _codec.OutputCount);
                }

                isEof = _codec.InputCount == 0 && _codec.OutputCount != 0 || _buffer.Length - _codec.OutputCount == 0;

            } while (!isEof);
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        internal void ReleaseAll()
        {
            if (Codec == null)
            {
                return;
            }

            if (_mode == 0)
            {
                _codec.EndDeflate();
            }
            else
            {
                _ = _codec.EndInflate();
            }

            // Clearing the field lets the next Codec access build a fresh codec.
            _codec = null;
        }
    }
}
