/*
 * Encodes raw 8-bit sample rows as a PNG stream. Encode derives the bytes per source row, the
 * channel count and the PNG colour type from the data size and the colour space, then writes the
 * signature, IHDR, an optional PLTE, a single IDAT with every row zlib-compressed behind a filter
 * byte 0, and IEND. Rows come either from a PdfStream, read from its current position, or from an
 * image data provider asked for each row by index. WriteChunk frames each chunk with its length
 * and a CRC from UpdateCrc.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Imaging.Png
{
    /// <summary>
    /// Writes image rows as a PNG file. The rows come from a stream or from an image data
    /// provider; the samples per pixel follow from the data size (1 gray, 2 gray and alpha, 3 RGB,
    /// 4 RGBA), or from the colour space type when it is set. An indexed image is written with its
    /// RGB palette.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PngEncoder : ImageEncoder
    {
        /// <summary>
        /// CRC lookup table, built by UpdateCrc on first use and then kept for all later chunks and
        /// encoders.
        /// </summary>
        private static uint[] crcTable;

        /// <summary>
        /// Null means unset: Encode then infers the channel count from the data size alone, though
        /// the getter reports Rgb.
        /// </summary>
        private PdfColorSpaceType? colorSpaceType;
        private byte[] palette;
        /// <summary>
        /// Total data size for the provider path, from which Encode derives the bytes per row.
        /// </summary>
        private long imageDataLength;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PngEncoder(int width, int height, PdfStream input)
            : base(width, height, input)
        {
            bitsPerComponent = 8;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PngEncoder(int width, int height, IImageDataProvider imageDataProvider, long imageDataLength)
            : base(width, height, imageDataProvider)
        {
            bitsPerComponent = 8;
            this.imageDataLength = imageDataLength;
        }

        /// <summary>
        /// Gets or sets the colour space of the samples (gray, RGB or indexed).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfColorSpaceType ColorSpaceType
        {
            get { return colorSpaceType ?? PdfColorSpaceType.Rgb; }
            set { colorSpaceType = value; }
        }

        /// <summary>
        /// The RGB palette (3 bytes an entry) of an indexed image.
        /// </summary>
        internal byte[] Palette
        {
            get { return palette; }
            set { palette = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Encode(Stream outputStream)
        {
            int bits = bitsPerComponent > 0 ? bitsPerComponent : 8;
            long dataLength = input != null ? input.Length - input.Position : imageDataLength;
            // Integer division: 1,205 bytes over 10 rows gives 120 bytes a row, and the 5 leftover
            // bytes are never read.
            int rowBytes = (int)(dataLength / Math.Max(1, height));
            int channels;
            int pngColorType;
            PdfColorSpaceType type = colorSpaceType ?? PdfColorSpaceType.Rgb;
            if (type == PdfColorSpaceType.Indexed)
            {
                channels = 1;
                pngColorType = 3;
            }
            else
            {
                // Bits per source row over the bits of one sample per pixel, clamped to 1..4:
                // width 40, 8 bits and 120 bytes a row give 960 / 320 = 3, so RGB.
                channels = Math.Max(1, Math.Min(4, rowBytes * 8 / Math.Max(1, width * bits)));
                // A gray space caps this at 2 only when it was set explicitly.
                if (colorSpaceType.HasValue && (type == PdfColorSpaceType.Gray || type == PdfColorSpaceType.CalGray))
                {
                    channels = Math.Min(channels, 2);
                }
                // PNG colour types: 0 gray, 4 gray with alpha, 2 RGB, 6 RGBA.
                switch (channels)
                {
                    case 1: pngColorType = 0; break;
                    case 2: pngColorType = 4; break;
                    case 3: pngColorType = 2; break;
                    default: pngColorType = 6; break;
                }
            }
            int pngRowBytes = (width * channels * bits + 7) / 8;

            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            outputStream.Write(signature, 0, signature.Length);

            // Bytes 10 to 12 stay zero, which PNG reads as deflate compression, filter method 0
            // and no interlace.
            byte[] header = new byte[13];
            PutInt(header, 0, width);
            PutInt(header, 4, height);
            header[8] = (byte)bits;
            header[9] = (byte)pngColorType;
            WriteChunk(outputStream, "IHDR", header, header.Length);

            if (pngColorType == 3 && palette != null)
            {
                // 768 bytes is 256 entries of 3 bytes; an indexed image without a palette gets no
                // PLTE chunk.
                WriteChunk(outputStream, "PLTE", palette, Math.Min(palette.Length, 768));
            }

            // Each row is written with filter type 0 (none).
            MemoryStream compressed = new MemoryStream();
            // Left open so that ToArray, after disposal flushes the last block, still sees all the
            // compressed data.
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                // Holds both the rowBytes read and the pngRowBytes written; it is cleared each row
                // so short reads leave zeros, not the previous row.
                byte[] row = new byte[Math.Max(rowBytes, pngRowBytes)];
                for (int y = 0; y < height; y++)
                {
                    Array.Clear(row, 0, row.Length);
                    if (input != null)
                    {
                        int total = 0;
                        // Read may return fewer bytes than asked, so this loops until the row is
                        // full or the stream ends.
                        while (total < rowBytes)
                        {
                            int read = input.Read(row, total, rowBytes - total);
                            if (read <= 0)
                            {
                                break;
                            }
                            total += read;
                        }
                    }
                    else
                    {
                        imageDataProvider.ReadProcessedImageLine(y, row, 0, rowBytes);
                    }
                    zlib.WriteByte(0);
                    zlib.Write(row, 0, pngRowBytes);
                }
            }
            byte[] data = compressed.ToArray();
            WriteChunk(outputStream, "IDAT", data, data.Length);
            WriteChunk(outputStream, "IEND", new byte[0], 0);
        }

        /// <summary>
        /// Big-endian: 300 becomes 00 00 01 2C.
        /// </summary>
        private static void PutInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        /// <summary>
        /// Writes the length, the four-byte type, the data, then a CRC over type and data but not
        /// over the length.
        /// </summary>
        private static void WriteChunk(Stream output, string type, byte[] data, int length)
        {
            byte[] lengthBytes = new byte[4];
            PutInt(lengthBytes, 0, length);
            output.Write(lengthBytes, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(data, 0, length);
            // The CRC-32 starts at all ones and ends with a final XOR of all ones.
            uint crc = UpdateCrc(0xFFFFFFFFu, typeBytes, 4);
            crc = UpdateCrc(crc, data, length) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            PutInt(crcBytes, 0, (int)crc);
            output.Write(crcBytes, 0, 4);
        }

        private static uint UpdateCrc(uint crc, byte[] data, int length)
        {
            // Each entry is its byte value run through 8 shift steps with the bit-reversed CRC-32
            // polynomial that PNG uses.
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            for (int i = 0; i < length; i++)
            {
                // The low 8 bits of crc XOR the byte pick a table entry, which is XORed with crc
                // shifted right by 8.
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
