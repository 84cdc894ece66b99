/*
 * Flate-compresses stream data and decodes stream or image data through the filter chain a PDF
 * stream dictionary names. CollectFilters turns /Filter and /DecodeParms into two parallel arrays,
 * which DecodeStream and DecodeImage walk by index, each filter's output becoming the next one's
 * input. Decode handles one filter and returns null for any filter it does not know, which ends
 * the chain and leaves the rest of the data encoded. Flate and LZW output then goes through
 * Predict, which undoes PNG or TIFF predictors. All members are static and share no state.
 */
using System;
using System.IO;
using System.IO.Compression;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Filters
{
    /// <summary>
    /// Encodes stream data with Flate and decodes stream data through the filters named by a
    /// stream dictionary (/Filter, /DecodeParms). Flate goes through System.IO.Compression.
    /// </summary>
    internal static class Filter
    {
        #region Encoding

        /// <summary>
        /// Returns the whole content of input (read from its start when it can seek) compressed
        /// with Flate.
        /// </summary>
        internal static PdfBlockStream Compress(Stream input)
        {
            PdfBlockStream output = new PdfBlockStream();
            FlateEncode(input, output);
            // Rewound so the caller reads the compressed data from its first byte.
            output.Position = 0;
            return output;
        }

        internal static PdfBlockStream FlateEncode(PdfStream input)
        {
            return Compress(input);
        }

        internal static PdfBlockStream Encode(Stream input)
        {
            return Compress(input);
        }

        internal static PdfBlockStream CreateDataEncoder(Stream input)
        {
            return Compress(input);
        }

        /// <summary>
        /// Writes the Flate-compressed content of input to output and returns the number of bytes
        /// written.
        /// </summary>
        internal static long FlateEncode(Stream input, Stream output)
        {
            // Taking the start position makes the return value the bytes written by this call
            // alone, even when output already holds data.
            long start = output.Position;
            if (input.CanSeek)
            {
                // A stream that cannot seek is compressed from wherever it is now.
                input.Position = 0;
            }
            // leaveOpen is true, so closing the compressor at the end of the using block writes
            // the zlib trailer but keeps output open; Position is read only after that close.
            using (ZLibStream compressor = new ZLibStream(output, CompressionLevel.Optimal, true))
            {
                input.CopyTo(compressor);
            }
            return output.Position - start;
        }

        #endregion

        #region Decoding

        /// <summary>
        /// Collects the filter names and their parameters of a stream dictionary into two
        /// parallel arrays (a missing parameter dictionary is a PdfCosNull).
        /// </summary>
        internal static void CollectFilters(PdfCosDictionary streamDictionary, PdfCosArray filters, PdfCosArray decodeParms)
        {
            PdfCosObject filter = streamDictionary[PdfNames.Filter];
            // The abbreviated key DP is used when DecodeParms is absent.
            PdfCosObject parms = streamDictionary[PdfNames.DecodeParms] ?? streamDictionary[PdfNames.DP];
            // For a single filter name, an array of parameters gives its first element; PdfCosNull
            // stands in when there are none, so both arrays keep the same length.
            if (filter is PdfCosName)
            {
                filters.Add(filter);
                decodeParms.Add(parms is PdfCosArray ? (parms as PdfCosArray).GetElement(0) ?? PdfCosNull.Instance : parms ?? PdfCosNull.Instance);
            }
            else if (filter is PdfCosArray)
            {
                PdfCosArray filterArray = filter as PdfCosArray;
                PdfCosArray parmsArray = parms as PdfCosArray;
                // For an array of filters, parameters come from the matching index of a parameter
                // array. A single parameter dictionary belongs only to the first filter. Given
                // /Filter [/AHx /Fl] and one dictionary, /Fl gets PdfCosNull.
                for (int i = 0; i < filterArray.Length; i++)
                {
                    filters.Add(filterArray[i]);
                    PdfCosObject parm = parmsArray != null ? parmsArray.GetElement(i) : (i == 0 ? parms : null);
                    decodeParms.Add(parm ?? PdfCosNull.Instance);
                }
            }
        }

        /// <summary>
        /// Decodes stream through the filters. The data is read from the start, or from its
        /// current position when fromCurrentPosition is set. Decoding stops before a filter the
        /// library does not decode here (image codecs), leaving that data encoded.
        /// </summary>
        internal static PdfStream DecodeStream(PdfStream stream, PdfCosArray filters, PdfCosArray decodeParms, bool fromCurrentPosition)
        {
            if (!fromCurrentPosition)
            {
                stream.Position = 0;
            }
            Stream data = stream;
            for (int i = 0; i < filters.Length; i++)
            {
                // Filter names keep their leading slash, which is what Decode's case labels test.
                Stream decoded = Decode(data, filters.GetElementAsString(i), decodeParms.GetElement(i) as PdfCosDictionary);
                if (decoded == null)
                {
                    // The filters after an unhandled one stay applied to the data.
                    break;
                }
                data = decoded;
            }
            // When not even the first filter was decoded, the original stream is returned,
            // positioned where decoding began.
            if (data == stream)
            {
                return stream;
            }
            // This copy is needed only when a decoder returns some other Stream type.
            PdfBlockStream result = data as PdfBlockStream;
            if (result == null)
            {
                result = new PdfBlockStream();
                data.CopyTo(result);
            }
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// Decodes image data through its filters into an image stream of strideLength by height
        /// bytes. JBIG2 and JPEG 2000 data go to their decoders (which may change width and
        /// height), DCT data to the JPEG reader when decodeJpeg is set; CCITT data are left as
        /// they are.
        /// </summary>
        internal static PdfImageStream DecodeImage(PdfStream stream, PdfCosArray filters, PdfCosArray decodeParms, bool decodeJpeg,
            bool fromCurrentPosition, bool noSMaskInData, int strideLength, ref int width, ref int height)
        {
            if (!fromCurrentPosition)
            {
                stream.Position = 0;
            }
            Stream data = stream;
            for (int i = 0; i < filters.Length; i++)
            {
                string name = filters.GetElementAsString(i);
                PdfCosDictionary parms = decodeParms.GetElement(i) as PdfCosDictionary;
                // JPEG 2000 ends the chain at once: the decoder's image is returned as it is, and
                // strideLength and any later filters are not used.
                if (name == "/JPXDecode")
                {
                    return new Jpeg2000Reader().Decode(data, noSMaskInData, ref width, ref height);
                }
                if ((name == "/DCTDecode" || name == "/DCT") && decodeJpeg)
                {
                    JpegDecoder jpeg = new JpegDecoder(data);
                    // If the JPEG cannot be started, the remaining data is copied into the image
                    // still encoded.
                    if (!jpeg.BeginDecode(false, height))
                    {
                        break;
                    }
                    data = new PdfBlockStream();
                    jpeg.WritePixels(data, false);
                    data.Position = 0;
                    // continue skips the rewind below, because it was already done after the
                    // pixels were written.
                    continue;
                }
                // JBIG2 decoding gets this filter's own parameter dictionary.
                Stream decoded = name == "/JBIG2Decode" ? new Jbig2Decoder(parms).Decode(data) : Decode(data, name, parms);
                if (decoded == null)
                {
                    // CCITT data, and DCT data when decodeJpeg is false, stop the chain here.
                    break;
                }
                data = decoded;
                data.Position = 0;
            }

            // The image data is read into the first strip only.
            PdfImageStream image = new PdfImageStream(strideLength, height);
            byte[] pixels = image.Strips[0];
            int offset = 0;
            int read;
            // Reading stops when the strip is full or the data runs out; surplus data is ignored
            // and a short input leaves the end of the strip unfilled.
            while (offset < pixels.Length && (read = data.Read(pixels, offset, pixels.Length - offset)) > 0)
            {
                offset += read;
            }
            image.Position = 0;
            return image;
        }

        /// <summary>
        /// Decodes data through one filter; null for a filter not handled here.
        /// </summary>
        private static Stream Decode(Stream data, string filter, PdfCosDictionary parms)
        {
            switch (filter)
            {
                case "/FlateDecode":
                case "/Fl":
                    // Flate and LZW are the only filters whose output goes through the predictor,
                    // with the same parameter dictionary.
                    return Predict(FlateDecode(data), parms);
                case "/LZWDecode":
                case "/LZW":
                    return Predict(new LzwFilter(parms).Decode(data), parms);
                case "/ASCIIHexDecode":
                case "/AHx":
                    return AsciiHexDecode(data);
                case "/ASCII85Decode":
                case "/A85":
                    return Ascii85Decode(data);
                case "/RunLengthDecode":
                case "/RL":
                    return RunLengthDecode(data);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Inflates Flate data read from the current position.
        /// </summary>
        internal static PdfBlockStream Inflate(Stream data)
        {
            // The zlib header test in FlateDecode starts at data's current position.
            return FlateDecode(data);
        }

        /// <summary>
        /// Undoes the predictor named by parms on the whole of data and writes the result to
        /// output.
        /// </summary>
        internal static void UndoPredictor(PdfBlockStream data, PdfCosDictionary parms, Stream output)
        {
            PdfBlockStream predicted = Predict(data, parms);
            predicted.WriteTo(output);
        }

        /// <summary>
        /// Inflates zlib data. Damaged or truncated data gives what could be inflated; data
        /// without the zlib header is read as raw deflate.
        /// </summary>
        private static PdfBlockStream FlateDecode(Stream data)
        {
            // The start is kept so that after the two header bytes are checked, the stream can go
            // back and the inflater can read them again.
            long start = data.CanSeek ? data.Position : 0;
            int first = data.ReadByte();
            int second = data.ReadByte();
            // The zlib header test: the low nibble of the first byte must be 8 (deflate), and both
            // bytes read as a big-endian number must be a multiple of 31. Example: 0x78 0x9C gives
            // 30876 = 31 × 996, so it passes.
            bool zlibHeader = first >= 0 && second >= 0 && (first & 0x0F) == 8 && ((first << 8) | second) % 31 == 0;
            if (data.CanSeek)
            {
                data.Position = start;
            }
            else if (!zlibHeader)
            {
                // A stream that cannot seek cannot give back the two bytes it has read, so raw
                // deflate data there yields an empty result.
                return new PdfBlockStream();
            }

            PdfBlockStream output = new PdfBlockStream();
            // leaveOpen is true, so disposing the inflater does not close data.
            Stream inflater = zlibHeader ? (Stream)new ZLibStream(data, CompressionMode.Decompress, true) : new DeflateStream(data, CompressionMode.Decompress, true);
            byte[] buffer = new byte[16384];
            try
            {
                int read;
                while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                }
            }
            catch (InvalidDataException)
            {
            }
            finally
            {
                inflater.Dispose();
            }
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Undoes a PNG (10-15) or TIFF (2) predictor named by the parameters.
        /// </summary>
        private static PdfBlockStream Predict(PdfBlockStream data, PdfCosDictionary parms)
        {
            // Without parms or /Predictor the value is 1, and any value below 2 returns the input
            // object unchanged.
            int predictor = parms != null ? parms.GetInt("/Predictor", 1) : 1;
            if (predictor < 2)
            {
                return data;
            }
            int colors = parms.GetInt("/Colors", 1);
            int bits = parms.GetInt("/BitsPerComponent", 8);
            int columns = parms.GetInt("/Columns", 1);
            // bytesPerPixel is at least 1, so a 1-bit gray pixel still looks back one byte. For
            // RGB at 8 bits it is 3.
            int bytesPerPixel = Math.Max(1, (colors * bits + 7) / 8);
            // Bits per row are rounded up to whole bytes. For example, 1-bit gray with 10 columns
            // gives (10 + 7) / 8 = 2 bytes, and 8-bit RGB with 100 columns gives 300.
            int rowLength = (colors * bits * columns + 7) / 8;
            byte[] input = data.ToArray();
            PdfBlockStream output = new PdfBlockStream();

            if (predictor == 2)
            {
                // The TIFF predictor is undone only at 8 bits; other depths are copied out
                // unchanged, as is any trailing partial row.
                if (bits == 8)
                {
                    for (int row = 0; row + rowLength <= input.Length; row += rowLength)
                    {
                        for (int i = bytesPerPixel; i < rowLength; i++)
                        {
                            // Working left to right in place means the byte one pixel to the left
                            // has already been restored when it is added.
                            input[row + i] = (byte)(input[row + i] + input[row + i - bytesPerPixel]);
                        }
                    }
                }
                output.Write(input, 0, input.Length);
                output.Position = 0;
                return output;
            }

            // Every other predictor value is read as PNG: each row is one filter-type byte
            // followed by rowLength bytes. previous starts all zero, so the first row's Up adds
            // nothing.
            byte[] previous = new byte[rowLength];
            byte[] current = new byte[rowLength];
            for (int position = 0; position < input.Length; position += rowLength + 1)
            {
                int type = input[position];
                // The last row may be short. current is cleared so its missing bytes count as
                // zero, and only the bytes actually present are written.
                int count = Math.Min(rowLength, input.Length - position - 1);
                Array.Clear(current, 0, rowLength);
                Array.Copy(input, position + 1, current, 0, count);
                UnfilterRow(type, current, previous, rowLength, bytesPerPixel);
                output.Write(current, 0, count);
                // The restored row becomes the reference for the next row.
                byte[] swap = previous;
                previous = current;
                current = swap;
            }
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Undoes a PNG row filter (1 Sub, 2 Up, 3 Average, 4 Paeth) on the first length bytes of
        /// current, given the unfiltered previous row.
        /// </summary>
        internal static void UnfilterRow(int type, byte[] current, byte[] previous, int length, int bytesPerPixel)
        {
            for (int i = 0; i < length; i++)
            {
                // left is taken from current, which has already been unfiltered up to i, so a
                // pixel's restored neighbour is used.
                int left = i >= bytesPerPixel ? current[i - bytesPerPixel] : 0;
                int up = previous[i];
                int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
                // Type 0 and unknown types match no case and leave the row as it is.
                switch (type)
                {
                    case 1:
                        current[i] = (byte)(current[i] + left);
                        break;
                    case 2:
                        current[i] = (byte)(current[i] + up);
                        break;
                    case 3:
                        // The sum is taken in int before the shift, so it cannot wrap: left 200
                        // and up 100 give 300 >> 1 = 150.
                        current[i] = (byte)(current[i] + ((left + up) >> 1));
                        break;
                    case 4:
                        int estimate = left + up - upLeft;
                        int distanceLeft = Math.Abs(estimate - left);
                        int distanceUp = Math.Abs(estimate - up);
                        int distanceUpLeft = Math.Abs(estimate - upLeft);
                        // Paeth picks the neighbour nearest the estimate and breaks ties in the
                        // order left, up, up-left. Example: left 10, up 20, up-left 15 give
                        // estimate 15 and distances 5, 5, 0, so up-left (15) is added.
                        int nearest = (distanceLeft <= distanceUp && distanceLeft <= distanceUpLeft) ? left : (distanceUp <= distanceUpLeft ? up : upLeft);
                        current[i] = (byte)(current[i] + nearest);
                        break;
                }
            }
        }

        private static PdfBlockStream AsciiHexDecode(Stream data)
        {
            PdfBlockStream output = new PdfBlockStream();
            int high = -1;
            int ch;
            // Decoding stops at the '>' end marker or at the end of the data.
            while ((ch = data.ReadByte()) != -1 && ch != '>')
            {
                if (!PdfLexer.IsHexDigit(ch))
                {
                    // Whitespace and any other non-hex characters are skipped.
                    continue;
                }
                if (high < 0)
                {
                    high = PdfLexer.HexDigitValue(ch);
                }
                else
                {
                    output.WriteByte((byte)(high * 16 + PdfLexer.HexDigitValue(ch)));
                    high = -1;
                }
            }
            // An odd final digit is padded with 0, so "A>" gives 0xA0.
            if (high >= 0)
            {
                output.WriteByte((byte)(high * 16));
            }
            output.Position = 0;
            return output;
        }

        private static PdfBlockStream Ascii85Decode(Stream data)
        {
            PdfBlockStream output = new PdfBlockStream();
            long tuple = 0;
            int count = 0;
            int ch;
            // '~' begins the "~>" end marker.
            while ((ch = data.ReadByte()) != -1 && ch != '~')
            {
                // 'z' means four zero bytes only at the start of a group.
                if (ch == 'z' && count == 0)
                {
                    output.Write(new byte[4], 0, 4);
                    continue;
                }
                if (ch < '!' || ch > 'u')
                {
                    continue;
                }
                // Characters '!' to 'u' are base-85 digits 0 to 84. The tuple is a long because
                // five digits can reach 85^5 - 1, which is above the largest 32-bit unsigned
                // value.
                tuple = tuple * 85 + (ch - '!');
                if (++count == 5)
                {
                    WriteTuple(output, tuple, 4);
                    tuple = 0;
                    count = 0;
                }
            }
            // A final group of n digits (2 to 4) is padded with 'u' (84) and gives n - 1 bytes;
            // for example, 3 digits give 2 bytes. A lone leftover digit is dropped.
            if (count > 1)
            {
                for (int i = count; i < 5; i++)
                {
                    tuple = tuple * 85 + 84;
                }
                WriteTuple(output, tuple, count - 1);
            }
            output.Position = 0;
            return output;
        }

        private static void WriteTuple(Stream output, long tuple, int bytes)
        {
            for (int i = 0; i < bytes; i++)
            {
                // Bytes are written big-endian from bits 31-24 downward; the cast keeps only the
                // low 8 bits of each shift.
                output.WriteByte((byte)(tuple >> (24 - 8 * i)));
            }
        }

        private static PdfBlockStream RunLengthDecode(Stream data)
        {
            PdfBlockStream output = new PdfBlockStream();
            int length;
            // A length byte of 128 marks the end of data.
            while ((length = data.ReadByte()) != -1 && length != 128)
            {
                // Lengths 0 to 127 copy the next length + 1 bytes literally.
                if (length < 128)
                {
                    for (int i = 0; i <= length; i++)
                    {
                        int b = data.ReadByte();
                        if (b == -1)
                        {
                            // Truncated data ends the literal run early; the next read then
                            // returns -1, which ends the outer loop.
                            break;
                        }
                        output.WriteByte((byte)b);
                    }
                }
                else
                {
                    int b = data.ReadByte();
                    if (b == -1)
                    {
                        break;
                    }
                    // Lengths 129 to 255 repeat the next byte 257 - length times, so 255 gives 2
                    // copies and 129 gives 128.
                    for (int i = 0; i < 257 - length; i++)
                    {
                        output.WriteByte((byte)b);
                    }
                }
            }
            output.Position = 0;
            return output;
        }

        #endregion
    }
}
