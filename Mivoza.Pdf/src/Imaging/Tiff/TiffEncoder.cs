/*
 * Writes one TIFF image directory and its pixel data to a stream. The pixels come either from a
 * whole PDF stream or row by row from an image data provider. EncodeFrame lays out, in order, the
 * optional little-endian file header, the directory entries, the next-directory pointer, the two
 * resolution rationals, an optional color map and then the strip data, computing every offset in
 * advance from the directory size. The uncompressed byte count is written first; for compressed
 * data, WriteImageDataAndOffsets seeks back afterwards to patch StripByteCounts and the
 * next-directory pointer, so compressed output needs a seekable stream. Several frames can be
 * chained on one stream by calling EncodeFrame repeatedly, with frameType flags choosing the
 * header and the end of the chain.
 */
using System.ComponentModel;
using System.IO;
using System.IO.Compression;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging.Tiff
{
    /// <summary>
    ///	Provides functionality for encoding images in the TIFF format.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TiffEncoder : ImageEncoder
    {
        /// <summary>
        /// Uncompressed byte count of the provider's rows; only the provider constructor sets it,
        /// and GetStripByteCounts uses it instead of the input length.
        /// </summary>
        private long imageDataLength;
        /// <summary>
        /// Resolution in dots per inch, written as a rational over 1 between the directory and the
        /// data; both axes default to 96.
        /// </summary>
        private int dpiX;
        private int dpiY;
        /// <summary>
        /// Packed RGB byte triplets; when set, a ColorMap entry is added and each color is expanded
        /// to 16-bit values.
        /// </summary>
        private byte[] palette;
        /// <summary>
        /// Adds an ExtraSamples entry and, for RGB only, a fourth sample per pixel.
        /// </summary>
        private bool includeAlphaChannel;
        /// <summary>
        /// Decides samples per pixel and, for 1-bit gray, the compression tag value.
        /// </summary>
        private short photometricInterpretation;

        #region TiffEncoder

        /// <summary>
        /// Takes pixels from a PDF stream, whose Length serves as the uncompressed byte count.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TiffEncoder(int width, int height, PdfStream input)
            : base(width, height, input)
        {
            dpiX = 96;
            dpiY = 96;

            photometricInterpretation = PhotometricInterpretations.WhiteIsZero;
        }

        /// <summary>
        /// Takes pixels row by row from a provider; imageDataLength becomes the uncompressed
        /// StripByteCounts and the basis of the next-directory offset, so it has to equal the total
        /// size of all rows.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TiffEncoder(int width, int height, IImageDataProvider imageDataProvider, long imageDataLength)
            : base(width, height, imageDataProvider)
        {
            dpiX = 96;
            dpiY = 96;
            photometricInterpretation = PhotometricInterpretations.WhiteIsZero;
            this.imageDataLength = imageDataLength;
        }

        #endregion

        #region Properties

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DpiX
        {
            get { return dpiX; }
            set { dpiX = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int DpiY
        {
            get { return dpiY; }
            set { dpiY = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Palette
        {
            get { return palette; }
            set { palette = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IncludeAlphaChannel
        {
            get { return includeAlphaChannel; }
            set { includeAlphaChannel = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public short PhotometricInterpretation
        {
            get { return photometricInterpretation; }
            set { photometricInterpretation = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// frameType 3 sets both the header bit (2) and the last-frame bit (1), giving a complete
        /// single-image file; compression 1 selects Zip.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Encode(Stream outputStream)
        {
            this.EncodeFrame(outputStream, 3, 1); // last frame with file header, zip compression.
        }

        /// <summary>
        /// Bit 2 of frameType writes the file header, whose first-directory offset is the fixed
        /// value 8, so it matches only at the start of the stream. Bit 1 ends the chain with a zero
        /// next offset; otherwise the next directory is placed right after this frame's data.
        /// compression 0 is uncompressed, 1 is Zip, any other value LZW with differencing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EncodeFrame(Stream outputStream, int frameType, int compression)
        {
            TiffCompression tiffCompression;
            switch (compression)
            {
                case 0: tiffCompression = TiffCompression.Uncompressed; break;
                case 1: tiffCompression = TiffCompression.Zip; break;
                default: tiffCompression = TiffCompression.LzwWithDifferencing; break;
            }

            BinaryWriter tw = new BinaryWriter(outputStream);

            if ((frameType & 2) == 2)
            {
                // Little-endian byte-order mark, matching BinaryWriter's byte order, then the TIFF
                // version number 42.
                tw.Write((short)18761);
                tw.Write((short)42);
                tw.Write((int)8); // offset to first IFD.
            }

            // Start of this directory; every offset computed below is relative to the stream start
            // through this value.
            long position = outputStream.Position;

            // Fifteen entries are always written, plus ColorMap with a palette and ExtraSamples
            // with alpha; this count fixes the directory size in stripOffsets, so adding or
            // removing an entry means changing it too.
            short ifdEntryCount = (palette != null) ? (short)16 : (short)15;

            if (includeAlphaChannel)
                ifdEntryCount++;

            // With the base GetRowsPerStrip returning height, there is one strip for any positive
            // height; a subclass returning 16 for height 100 would give (100 + 15) / 16 = 7
            // strips.
            int rowsPerStrip = GetRowsPerStrip();
            int numberOfStrips = (height + rowsPerStrip - 1) / rowsPerStrip;

            tw.Write(ifdEntryCount);

            WriteIFDEntry(tw, TiffTags.ImageWidth, TiffTypes.Long, width);
            WriteIFDEntry(tw, TiffTags.ImageLength, TiffTypes.Long, height);
            WriteIFDEntry(tw, TiffTags.BitsPerSample, TiffTypes.Short, bitsPerComponent);

            switch (this.photometricInterpretation)
            {
                case PhotometricInterpretations.BlackIsZero: // 1-bit black/white also uses this for us. change the compression to be compatible.
                case PhotometricInterpretations.WhiteIsZero: // 1-bit black/white also uses this for us. change the compression to be compatible.
                    // 1-bit gray data comes here already CCITT G4-encoded by the callers, so the
                    // requested compression is ignored and the value 4 is written instead.
                    if (bitsPerComponent == 1)
                        WriteIFDEntry(tw, TiffTags.Compression, TiffTypes.Short, 4);
                    else
                        WriteIFDEntry(tw, TiffTags.Compression, TiffTypes.Short, (int)tiffCompression);
                    break;
                default:
                    WriteIFDEntry(tw, TiffTags.Compression, TiffTypes.Short, (int)tiffCompression);
                    break;
            }

            WriteIFDEntry(tw, TiffTags.PhotometricInterpretation, TiffTypes.Short, photometricInterpretation);
            WriteIFDEntry(tw, 266, TiffTypes.Short, 1);

            // Each palette byte becomes a 16-bit value, so a 256-color palette of 768 bytes needs
            // 1536 bytes.
            int colorMapSize = (palette != null) ? (palette.Length * 2) : 0;

            // Adds 2 bytes for the count, 12 per entry, 4 for the next pointer, 8 each for the two
            // rationals, then the color map. With a header, 15 entries and no palette: 8 + 2 + 180
            // + 4 + 8 + 8 = 210, with the rationals at 194 and 202.
            long stripOffsets = position + 2 + ifdEntryCount * 12 + 4 + 8 + 8 + colorMapSize;

            // With one strip the value is the data offset itself; with several it points at an
            // array of strip offsets, followed by the byte-count array.
            WriteIFDEntry(tw, TiffTags.StripOffsets, TiffTypes.Long, (int)stripOffsets, numberOfStrips);

            int samplesPerPixel = GetSamplesPerPixel();
            WriteIFDEntry(tw, TiffTags.SamplesPerPixel, TiffTypes.Short, samplesPerPixel);

            if (includeAlphaChannel)
            {
                WriteIFDEntry(tw, TiffTags.ExtraSamples, TiffTypes.Short, 1);
            }

            WriteIFDEntry(tw, TiffTags.RowsPerStrip, TiffTypes.Long, rowsPerStrip);

            tw.Flush();
            // Remembered so the compressed length can later be written over this entry; the flush
            // before reading Position keeps buffered bytes from being missed.
            long stripByteCountsOffset = tw.BaseStream.Position;

            // One strip stores its byte count inline; several strips point at the count array, 4
            // bytes per strip after the offset array.
            if (numberOfStrips == 1)
            {
                WriteIFDEntry(tw, TiffTags.StripByteCounts, TiffTypes.Long, GetStripByteCounts());
            }
            else
            {
                WriteIFDEntry(tw, TiffTags.StripByteCounts, TiffTypes.Long, (int)(stripOffsets + (numberOfStrips * 4)), numberOfStrips);
            }

            // The two rationals sit immediately before the color map, 16 and 8 bytes before its
            // start, or before the data when there is no palette.
            WriteIFDEntry(tw, TiffTags.XResolution, TiffTypes.Rational, (int)stripOffsets - colorMapSize - 16);
            WriteIFDEntry(tw, TiffTags.YResolution, TiffTypes.Rational, (int)stripOffsets - colorMapSize - 8);

            WriteIFDEntry(tw, 292, TiffTypes.Long, 0);
            WriteIFDEntry(tw, 293, TiffTypes.Long, 0);

            WriteIFDEntry(tw, TiffTags.ResolutionUnit, TiffTypes.Short, 2); // inch

            if (palette != null)
            {
                // Points at the color map placed just before the data; the count is palette.Length
                // shorts, three per color.
                WriteIFDEntry(tw, TiffTags.ColorMap, TiffTypes.Short, (int)stripOffsets - colorMapSize, palette.Length);
            }

            tw.Flush();

            // Stays 0 for the last frame, which WriteImageDataAndOffsets reads as having no
            // pointer to patch.
            long offsetToNextIFD = 0;
            // next IFD offset.
            if ((frameType & 1) == 1)
                tw.Write(0);
            else
            {
                // Remembered so the pointer can be rewritten with the compressed length; this
                // uncompressed value is final only for uncompressed data.
                offsetToNextIFD = tw.BaseStream.Position;
                tw.Write((int)stripOffsets + GetStripByteCounts());
            }

            // The resolution values have to appear before the strip information/image data because we cannot seek in the image data stream to go back and write the values.

            tw.Write(dpiX);
            // Denominator 1, so each rational equals the dpi value.
            tw.Write(1);

            tw.Write(dpiY);
            tw.Write(1);

            tw.Flush(); // flush the rest. 

            // The color map holds all reds, then all greens, then all blues as 16-bit values, red
            // of color i at short i, green at i + dim, blue at i + 2*dim. Copying each 8-bit value
            // into both bytes scales it, so 0x80 becomes 0x8080 and 0xFF becomes 0xFFFF.
            if (palette != null)
            {
                byte[] colorMap = new byte[colorMapSize];
                int dim = palette.Length / 3;
                for (int i = 0; i < dim; i++)
                {
                    colorMap[2 * i + 0] = palette[3 * i + 0];
                    colorMap[2 * i + 1] = palette[3 * i + 0];
                    colorMap[2 * (i + dim) + 0] = palette[3 * i + 1];
                    colorMap[2 * (i + dim) + 1] = palette[3 * i + 1];
                    colorMap[2 * (i + 2 * dim) + 0] = palette[3 * i + 2];
                    colorMap[2 * (i + 2 * dim) + 1] = palette[3 * i + 2];
                }
                // Written straight to the stream; the flush above keeps it after the writer's
                // bytes.
                outputStream.Write(colorMap, 0, colorMapSize);
            }

            // Placeholder offset and byte-count arrays, 8 bytes per strip, written only for
            // several strips, at the addresses the StripOffsets and StripByteCounts entries point
            // to.
            byte[] zeroData = new byte[numberOfStrips * 4 * 2];
            if (numberOfStrips > 1)
                tw.Write(zeroData);

            tw.Flush();

            // Passes the recorded positions so entries can be patched once the real data length is
            // known.
            WriteImageDataAndOffsets(tw, tiffCompression, (int)stripOffsets, (int)stripByteCountsOffset, (int)offsetToNextIFD, numberOfStrips);
        }

        protected void WriteIFDEntry(BinaryWriter tiffWriter, short tag, short type, int entryValue)
        {
            WriteIFDEntry(tiffWriter, tag, type, entryValue, 1);
        }

        /// <summary>
        /// Writes a 12-byte entry: tag, type, count, then a 4-byte value or offset. A Short written
        /// as int lands little-endian in the first two value bytes with two zero bytes after, which
        /// is where a short value belongs in the field.
        /// </summary>
        protected void WriteIFDEntry(BinaryWriter tiffWriter, short tag, short type, int entryValue, int valueCount)
        {
            tiffWriter.Write(tag);
            tiffWriter.Write(type);
            tiffWriter.Write(valueCount);
            tiffWriter.Write(entryValue);
        }

        /// <summary>
        /// Gets the rows per strip.
        /// </summary>
        protected virtual int GetRowsPerStrip()
        {
            return height; // Only write one strip.
        }

        /// <summary>
        /// Uncompressed image size, used for the initial StripByteCounts entry and the
        /// next-directory offset.
        /// </summary>
        protected virtual int GetStripByteCounts()
        {
            if (imageDataProvider != null)
            {
                return (int)imageDataLength;
            }
            else
            {
                return (int)input.Length;
            }
        }

        /// <summary>
        /// Unlisted photometric values fall back to one sample; alpha raises only RGB to four.
        /// </summary>
        private int GetSamplesPerPixel()
        {
            int samplesPerPixel = 1;

            switch (this.photometricInterpretation)
            {
                case PhotometricInterpretations.BlackIsZero:
                case PhotometricInterpretations.WhiteIsZero:
                case PhotometricInterpretations.TransparencyMask: samplesPerPixel = 1; break; // gray color space.
                case PhotometricInterpretations.Rgb: samplesPerPixel = 3; if (includeAlphaChannel)
                        samplesPerPixel++; break; // RGB
                case PhotometricInterpretations.Cmyk: samplesPerPixel = 4; break; // CMYK
                case PhotometricInterpretations.PaletteColor: samplesPerPixel = 1; break;
            }
            return samplesPerPixel;
        }

        /// <summary>
        /// Compresses the whole input stream in one call, Flate or LZW, then patches the same
        /// entries as WriteImageDataAndOffsets; it reads only the input stream, never a provider.
        /// </summary>
        protected virtual void WriteImageDataAndOffsetsOld(BinaryWriter tw, TiffCompression tiffCompression, int stripOffsets, int offsetToStripByteCount, int offsetToNextIFD, int stripCount)
        {
            if (tiffCompression != TiffCompression.Uncompressed)
            {
                long pos = tw.BaseStream.Position;

                long compressedImageDataLen = 0;

                if (tiffCompression == TiffCompression.Zip)
                {
                    compressedImageDataLen = Filter.FlateEncode(input, tw.BaseStream);
                }
                else // lzw
                {
                    LzwFilter lzwFilter = new LzwFilter(new PdfCosDictionary());
                    lzwFilter.Encode(input, tw.BaseStream);
                    compressedImageDataLen = tw.BaseStream.Position - pos;
                }

                tw.Flush();

                pos += compressedImageDataLen;

                tw.Seek(offsetToStripByteCount, SeekOrigin.Begin);
                WriteIFDEntry(tw, TiffTags.StripByteCounts, TiffTypes.Long, (int)compressedImageDataLen);

                if (offsetToNextIFD > 0)
                {
                    tw.Seek(offsetToNextIFD, SeekOrigin.Begin);

                    tw.Write(stripOffsets + (int)compressedImageDataLen); // image is only 1 strip long.
                }

                tw.BaseStream.Seek((int)pos, SeekOrigin.Begin); // go to the end.
            }
            else
                input.WriteTo(tw.BaseStream);
        }

        /// <summary>
        /// Writes pixel data at the current position. When compressed, the length is known only
        /// afterwards, so it seeks back to rewrite StripByteCounts and, for a non-last frame, the
        /// next-directory pointer, then returns to the end of the data so a following frame appends
        /// there.
        /// </summary>
        protected virtual void WriteImageDataAndOffsets(BinaryWriter tw, TiffCompression tiffCompression, int stripOffsets, int offsetToStripByteCount, int offsetToNextIFD, int stripCount)
        {
            if (tiffCompression != TiffCompression.Uncompressed)
            {
                long pos = tw.BaseStream.Position;

                // Bytes per row, rounded up: width 10 with one 1-bit sample gives (10 + 7) / 8 =
                // 2; width 100 RGB 8-bit gives 300.
                byte[] processedLine = new byte[(width * GetSamplesPerPixel() * bitsPerComponent + 7) / 8];

                long compressedImageDataLen = 0;

                if (tiffCompression == TiffCompression.Zip)
                {
                    // Fixed 256 KiB array behind a non-resizable MemoryStream; compressed output
                    // pending after any one row must fit, or the write throws.
                    int streamBufferSize = 65536 * 4;
                    byte[] streamBuffer = new byte[streamBufferSize];
                    MemoryStream lineCompressDataStream = new MemoryStream(streamBuffer);

                    // Write zlib header (2 bytes)
                    tw.BaseStream.Write(new byte[] { 0x78, 0x9C }, 0, 2);

                    // Adler-32 running sums over the uncompressed bytes, starting at 1 and 0 as
                    // zlib requires; the compress helpers update them per row.
                    uint a = 1;
                    uint b = 0;

                    if (imageDataProvider != null)
                        compressedImageDataLen = CompressProviderData(tw.BaseStream, processedLine, streamBuffer, lineCompressDataStream, ref a, ref b);
                    else
                        compressedImageDataLen = CompressInputData(tw.BaseStream, processedLine, streamBuffer, lineCompressDataStream, ref a, ref b);

                    compressedImageDataLen += 2; // add zlib header size.

                    // The helper's DeflateStream disposal flushes the final deflate block into the
                    // buffer; those last bytes are written out here.
                    tw.BaseStream.Write(streamBuffer, 0, (int)lineCompressDataStream.Position);

                    compressedImageDataLen += lineCompressDataStream.Position;

                    // zlib trailer: Adler-32 is b in the high 16 bits and a in the low, written
                    // big-endian.
                    tw.BaseStream.WriteByte((byte)(b >> 8));
                    tw.BaseStream.WriteByte((byte)(b));
                    tw.BaseStream.WriteByte((byte)(a >> 8));
                    tw.BaseStream.WriteByte((byte)(a));

                    compressedImageDataLen += 4; // zlib adler32 footer.
                }
                else // lzw
                {
                    // The coder is set up once, fed one row at a time, and EndEncode follows the
                    // last row; the length comes from stream positions since the coder returns
                    // none.
                    if (imageDataProvider != null)
                    {
                        Stream outputStream = tw.BaseStream;

                        LzwCoder texfile = new LzwCoder(new LzwOutputBuffer(outputStream), "");

                        texfile.AllocateHashTable();
                        texfile.BeginEncode();

                        for (int i = 0; i < height; i++)
                        {
                            imageDataProvider.ReadProcessedImageLine(i, processedLine, 0, processedLine.Length);
                            texfile.Encode(processedLine, 0, processedLine.Length);
                        }

                        texfile.EndEncode();
                    }
                    else
                    {
                        LzwFilter lzwFilter = new LzwFilter(new PdfCosDictionary());
                        lzwFilter.Encode(input, tw.BaseStream);
                    }

                    compressedImageDataLen = tw.BaseStream.Position - pos;
                }

                tw.Flush();

                // pos now marks the end of the compressed data.
                pos += compressedImageDataLen;

                tw.Seek(offsetToStripByteCount, SeekOrigin.Begin);
                // Rewrites the whole entry with count 1, matching the single-strip layout.
                WriteIFDEntry(tw, TiffTags.StripByteCounts, TiffTypes.Long, (int)compressedImageDataLen);

                // offsetToNextIFD is 0 only for the last frame, since a real pointer position
                // always lies past the header.
                if (offsetToNextIFD > 0)
                {
                    tw.Seek(offsetToNextIFD, SeekOrigin.Begin);

                    tw.Write(stripOffsets + (int)compressedImageDataLen); // image is only 1 strip long.
                }

                // Returns to the end of the data so later writes do not overwrite it.
                tw.BaseStream.Seek((int)pos, SeekOrigin.Begin); // go to the end.
            }
            else if (imageDataProvider != null)
            {
                // Rows are copied as returned; StripByteCounts already holds imageDataLength, so
                // their total has to equal it.
                int pixelDataSize = GetSamplesPerPixel();
                // This path uses the same bit-packed row size as the compression path.
                byte[] processedLine = new byte[(width * pixelDataSize * bitsPerComponent + 7) / 8];

                for (int i = 0; i < height; i++)
                {
                    imageDataProvider.ReadProcessedImageLine(i, processedLine, 0, processedLine.Length);
                    tw.BaseStream.Write(processedLine, 0, processedLine.Length);
                }
            }
            else
                input.WriteTo(tw.BaseStream);
        }

        /// <summary>
        /// DeflateStream is opened with leaveOpen true, so disposing it flushes the final block
        /// into compressStream and leaves those bytes for the caller; the returned count covers
        /// only bytes moved out per row.
        /// </summary>
        private long CompressInputData(Stream outputStream, byte[] lineBuffer, byte[] compressBuffer, MemoryStream compressStream, ref uint adlerA, ref uint adlerB)
        {
            long compressedDataLen = 0;

            using (DeflateStream lineCompressStream = new DeflateStream(compressStream, CompressionMode.Compress, true))
            {
                for (int i = 0; i < height; i++)
                {
                    // Each row is read from index 0. A short read leaves stale bytes from the
                    // previous row, and the full row is still compressed.
                    int readCount = input.Read(lineBuffer, 0, lineBuffer.Length);

                    lineCompressStream.Write(lineBuffer, 0, lineBuffer.Length);

                    // Moves whatever deflate has emitted so far to the output and rewinds the
                    // buffer for reuse; many rows emit nothing because deflate holds data
                    // internally.
                    outputStream.Write(compressBuffer, 0, (int)compressStream.Position);

                    compressedDataLen += compressStream.Position;
                    compressStream.Position = 0;

                    // Adler-32 over the whole row buffer: from a=1, b=0, bytes 5 and 10 give a=6,
                    // b=6 and then a=16, b=22.
                    for (long j = 0; j < lineBuffer.Length; j++)
                    {
                        adlerA = (adlerA + lineBuffer[j]) % 65521;
                        adlerB = (adlerB + adlerA) % 65521;
                    }
                }
            }

            return compressedDataLen;
        }

        /// <summary>
        /// Same procedure as CompressInputData with rows from the provider; the finally block
        /// disposes the deflater, flushing its final block into compressStream.
        /// </summary>
        private long CompressProviderData(Stream outputStream, byte[] lineBuffer, byte[] compressBuffer, MemoryStream compressStream, ref uint adlerA, ref uint adlerB)
        {
            long compressedDataLen = 0;

            DeflateStream lineCompressStream = new DeflateStream(compressStream, CompressionMode.Compress, true);
            try
            {
                for (int i = 0; i < height; i++)
                {
                    imageDataProvider.ReadProcessedImageLine(i, lineBuffer, 0, lineBuffer.Length);

                    lineCompressStream.Write(lineBuffer, 0, lineBuffer.Length);

                    outputStream.Write(compressBuffer, 0, (int)compressStream.Position);

                    compressedDataLen += compressStream.Position;
                    compressStream.Position = 0; // reset stream for each scanline.

                    // Same Adler-32 update over the full row buffer as in CompressInputData.
                    for (long j = 0; j < lineBuffer.Length; j++)
                    {
                        adlerA = (adlerA + lineBuffer[j]) % 65521;
                        adlerB = (adlerB + adlerA) % 65521;
                    }
                }
            }
            finally
            {
                if (lineCompressStream != null)
                    lineCompressStream.Dispose();
            }

            return compressedDataLen;
        }

        #endregion
    }
}
