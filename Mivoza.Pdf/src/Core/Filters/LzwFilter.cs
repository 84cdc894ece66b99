/*
 * Decompresses LZW-coded PDF stream data using a code table and a byte stack held in an
 * LzwDecoderState, and compresses data by handing it to an LzwCoder. LoadContext fills the table
 * with the 256 single-byte roots, reads /EarlyChange and picks the bit reader. BeginDecode then
 * copies the starting width and codes into working fields, which Decode advances one code at a
 * time. Decode treats 256 as a clear code and 257 as end of data, widens codes from the initial
 * width up to 12 bits, and writes each expanded string to the output stream. Codes it cannot
 * resolve end the loop without setting EndOfData.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Core.Filters
{
    /// <summary>
    /// Represents LZW encode/decode filter.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class LzwFilter
    {
        /// <summary>
        /// Shared table, stack and end-of-data flag; LoadContext creates this once and re-primes it
        /// on later calls.
        /// </summary>
        private LzwDecoderState _lzwFilterBase;
        private BitStreamReader _bitStreamReader;
        private int _initialBitCount;
        /// <summary>
        /// Working state for Decode, copied in by BeginDecode: inBits is the current code width, c
        /// the code just read, oc the previous code, codemask the next table slot to fill and clc
        /// the length of the string being expanded.
        /// </summary>
        private int inBits;
        private int c;
        private int oc;
        private int codemask;
        private int clc;

        /// <summary>
        /// Creates new instance of LzwFilter.
        /// </summary>
        /// <param name="decodeParms">Decode parameters dictionary.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public LzwFilter(PdfCosDictionary decodeParms)
            : this(decodeParms, false)
        {
        }

        internal LzwFilter(PdfCosDictionary decodeParms, bool useDeprecatedDecoder)
        {
            // Set before LoadContext because LoadContext copies this width into the state's
            // BitCount.
            _initialBitCount = 9;

            LoadContext(decodeParms, useDeprecatedDecoder);
        }

        internal int InitialBitCount
        {
            get
            {
                return _initialBitCount;
            }

            set
            {
                _initialBitCount = value;
                // Also pushed into the state so that the next BeginDecode starts at this width; a
                // clear code in Decode returns to this width as well.
                _lzwFilterBase.BitCount = _initialBitCount;
            }
        }

        /// <summary>
        /// Prepares the filter for the decoding/encoding.
        /// </summary>
        /// <param name="decodeParms">The LZW decode parametgers dictionary.</param>
        internal void LoadContext(PdfCosDictionary decodeParms, bool useDeprecatedDecoder)
        {
            if (_lzwFilterBase == null)
            {
                _lzwFilterBase = new LzwDecoderState();
            }

            _lzwFilterBase.EndOfData = false;
            // A missing dictionary or a missing key gives 1, which widens codes one code earlier
            // than 0 does (see the width check in Decode).
            _lzwFilterBase.EarlyChange = decodeParms == null ? 1 : decodeParms.GetInt("/EarlyChange", 1); // default early change is "1"

            // Codes 0 to 255 are one-byte roots, and Prefix -1 marks the end of the prefix chain
            // that Decode walks back through.
            for (int i = 0; i < 256; i++)
            {
                _lzwFilterBase.Table[i].LastSymbol = (byte)i;
                _lzwFilterBase.Table[i].FirstSymbol = (byte)i;
                _lzwFilterBase.Table[i].Length = 1;
                _lzwFilterBase.Table[i].Prefix = -1;
            }

            for (int i = 256; i < _lzwFilterBase.Table.Length; i++)
            {
                _lzwFilterBase.Table[i].LastSymbol = 0;
                _lzwFilterBase.Table[i].FirstSymbol = 0;
                _lzwFilterBase.Table[i].Length = 0;
                _lzwFilterBase.Table[i].Prefix = -1;
            }

            _lzwFilterBase.BitCount = _initialBitCount;
            _lzwFilterBase.CurrentCode = -1;
            // 258 is the first free slot, because Decode reserves 256 as the clear code and 257 as
            // end of data.
            _lzwFilterBase.NextCode = 258;
            _lzwFilterBase.OldCode = -1;

            // A new reader is made on every call, and Decode opens it on each input stream.
            if (useDeprecatedDecoder)
            {
                this._bitStreamReader = new OldStyleLzwBitReader();
            }
            else
            {
                this._bitStreamReader = new BitStreamReader();
            }
        }

        /// <summary>
        /// Resets filter state.
        /// </summary>
        internal void Reset()
        {
            // Only the flag is cleared; the table, width and codes stay as they are, so a full
            // restart needs LoadContext.
            _lzwFilterBase.EndOfData = false;
        }

        /// <summary>
        /// Prepare LZW filter for the decode.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void BeginDecode()
        {
            // The public Decode(Stream, Stream) does not call this, so callers must call it first
            // to load these working values.
            inBits = _lzwFilterBase.BitCount;
            c = _lzwFilterBase.CurrentCode;
            oc = _lzwFilterBase.OldCode;
            codemask = _lzwFilterBase.NextCode;
            clc = 0;
        }

        /// <summary>
        /// Filter encoded (decompresses) LZW data.
        /// </summary>
        /// <param name="stream">Encoded data.</param>
        /// <returns>
        /// Decoded data.
        /// </returns>
        internal PdfBlockStream Decode(Stream stream)
        {
            BeginDecode();

            PdfBlockStream decodedStream = new PdfBlockStream();

            Decode(stream, decodedStream);

            // Rewound so the caller reads the decoded bytes from the start.
            decodedStream.Position = 0;

            return decodedStream;
        }

        /// <summary>
        /// Filter encoded (decompresses) LZW data.
        /// </summary>
        /// <param name="stream">Encoded data.</param>
        /// <param name="decodedStream">Destination LZW stream.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Decode(Stream stream, Stream decodedStream)
        {
            _bitStreamReader.Open(stream);

            while (true)
            {
                if (_lzwFilterBase.EndOfData)
                {
                    break;
                }

                {
                    c = _bitStreamReader.ReadBits(inBits);

                    if (c == -1)
                    {
                        break;
                    }

                    // When the input is exhausted and the reader reports no more data, decoding is
                    // marked finished at once.
                    if (stream.Length == stream.Position && _bitStreamReader.NoMoreData)
                    {
                        _lzwFilterBase.EndOfData = true;
                        return;
                    }

                    if (c == 257)      /* we got an end of data code */
                    {
                        _lzwFilterBase.EndOfData = true;
                        return;
                    }

                    if (c == 256)      /* we got a clear code */
                    {
                        // Clear code: the width, next slot and previous code return to their
                        // starting values; old table entries stay and are overwritten as slots
                        // refill.
                        inBits = _initialBitCount;
                        codemask = 258;     /* next slot in table */
                        oc = -1;  /* reset */
                    }
                    else
                    {
                        // After a start or a clear, the first code must be a literal byte;
                        // anything above 255 stops decoding.
                        if (oc == -1)               /* We got the first 8 bit symbol OR first token is not a clear code*/
                        {
                            if (c > 255)
                            {
                                break;
                            }

                            oc = c;
                        }
                        else
                        {
                            // Stops when the table is full or when the code points past the slot
                            // about to be filled, since no string can be built for it.
                            if (codemask >= _lzwFilterBase.Table.Length || c > codemask)
                            {
                                break;
                            }

                            // The new entry is the previous string plus one byte, so it takes that
                            // string's first byte and is one byte longer.
                            _lzwFilterBase.Table[codemask].Prefix = oc;
                            _lzwFilterBase.Table[codemask].FirstSymbol = _lzwFilterBase.Table[oc].FirstSymbol;

                            _lzwFilterBase.Table[codemask].Length = (ushort)(_lzwFilterBase.Table[oc].Length + 1);

                            // For a code already in the table, the added byte is that code's first
                            // byte.
                            if (c < codemask)          /* c is in string table (i.e. it is not 8 bit character), x = first(c); */
                            {
                                _lzwFilterBase.Table[codemask].LastSymbol = _lzwFilterBase.Table[c].FirstSymbol;
                            }
                            else if (c == codemask)      /* c is not (yet) in string table (this is often true when c == codemask-1) */
                            {
                                _lzwFilterBase.Table[codemask].LastSymbol = _lzwFilterBase.Table[codemask].FirstSymbol;  /* x = firstchar(o)  ; */
                            }

                            codemask++;

                            // Widen once the next slot passes the last code that fits, less
                            // EarlyChange: at 9 bits with EarlyChange 1 the limit is 512 - 1 - 1 =
                            // 510, so reaching slot 511 moves to 10 bits, while with EarlyChange 0
                            // the change waits for slot 512.
                            if (codemask > (1 << inBits) - _lzwFilterBase.EarlyChange - 1)
                            {
                                inBits++;

                                if (inBits > 12) inBits = 12;
                            }

                            oc = c;
                        }

                        // Table codes are expanded through the stack, and literals 0 to 255 are
                        // written as one byte.
                        if (c > 255)
                        {
                            clc = _lzwFilterBase.Table[c].Length;

                            // A string longer than the stack cannot be held, so decoding stops.
                            if (clc > _lzwFilterBase.Stack.Length)
                            {
                                break;
                            }

                            _lzwFilterBase.StackPosition = 0;
                            _lzwFilterBase.StackLength = clc;
                            int i = _lzwFilterBase.StackLength;

                            // Filled from the end backwards along the Prefix chain: slot 258 built
                            // from 65 then 66 has Length 2, so 66 goes to Stack[1], the walk steps
                            // to 65, 65 goes to Stack[0], and Prefix -1 ends the walk.
                            do
                            {
                                _lzwFilterBase.Stack[--i] = _lzwFilterBase.Table[c].LastSymbol;
                                c = _lzwFilterBase.Table[c].Prefix;   /* We get the whole string in reverse order */
                                if (c < 0)
                                {
                                    break;
                                }

                            } while (i > 0);

                        }
                        else
                        {
                            _lzwFilterBase.Stack[0] = (byte)c;
                            _lzwFilterBase.StackPosition = 0;
                            _lzwFilterBase.StackLength = 1;
                        }

                        while (_lzwFilterBase.StackPosition < _lzwFilterBase.StackLength)   /* Copy to buff i */
                        {
                            decodedStream.WriteByte(_lzwFilterBase.Stack[_lzwFilterBase.StackPosition++]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Encodes input data with LZW algorithm.
        /// </summary>
        /// <param name="input">Data to encode.</param>
        /// <param name="output">Output stream.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Encode(Stream input, Stream output)
        {
            // Input is read in 1 MiB chunks, and each chunk goes to the same coder in order.
            byte[] inputBytes = new byte[1024 * 1024];

            LzwCoder lzw = new LzwCoder(new LzwOutputBuffer(output), "");

            bool r = lzw.AllocateHashTable();
            r = lzw.BeginEncode();   // Reset LZW

            int c = input.Read(inputBytes, 0, inputBytes.Length);

            while (c > 0)
            {
                r = lzw.Encode(inputBytes, 0, c); // Encode (compress) data input stream
                c = input.Read(inputBytes, 0, inputBytes.Length);
            }

            lzw.EndEncode();    //Encode the last byte in input stream and write the end-of-information code.
        }
    }
}
