/*
 * Decodes one GIF image (frame) and turns it into a PDF indexed-colour image stream. Read must be
 * called first: it parses the image descriptor, takes the local palette if there is one, and
 * collects the LZW-compressed sub-block data into imageData. ConvertToCosImage then decodes that
 * data through GetDecompresedMemoryStream into one palette index byte per pixel, undoing
 * interlacing if needed. The pixels and the palette are each stored Flate-compressed.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    class GifFrame
    {
        private int left;
        private int top;
        private int width;
        private int height;
        private int backgroundIndex;
        private byte[] palette;
        private bool interlace;
        private int codeSize;
        private int transparentIndex;
        PdfBlockStream imageData;

        /// <summary>
        /// The palette passed in is used unless the frame has its own local palette;
        /// transparentIndex -1 means no transparent colour.
        /// </summary>
        internal GifFrame(int backgroundIndex, int transparentIndex, byte[] palette)
        {
            this.backgroundIndex = backgroundIndex;
            this.transparentIndex = transparentIndex;
            this.palette = palette;
            this.imageData = new PdfBlockStream();
        }

        internal int Width
        {
            get
            {
                return width;
            }
        }

        internal int Height
        {
            get
            {
                return height;
            }
        }

        /// <summary>
        /// Returns false on short or invalid data, leaving the frame partly filled. The fields are
        /// read little-endian in GIF descriptor order.
        /// </summary>
        internal bool Read(Stream dataStream)
        {
            LittleEndianFieldReader reader = new LittleEndianFieldReader(dataStream);
            left = reader.ReadUInt16();
            top = reader.ReadUInt16();
            width = reader.ReadUInt16();
            height = reader.ReadUInt16();
            // Rejects sizes whose pixel count would overflow an int, since the decoder works on
            // one buffer of width * height bytes.
            if (width < 0 || height < 0 || (long)width * height > int.MaxValue)
                return false;
            byte flags = (byte)reader.ReadByte();
            bool hasLocalPalette = (flags & 0x80) == 0x80;
            // The low three bits give the palette size as a power of two: flags 0x87 means a
            // 256-entry local palette of 768 bytes.
            int paletteSize = 1 << ((flags & 7) + 1);
            if (hasLocalPalette)
                palette = new byte[3 * paletteSize];
            interlace = (flags & 0x40) == 0x40;
            if (hasLocalPalette)
            {
                if (dataStream.Read(palette, 0, palette.Length) != palette.Length)
                    return false;
            }
            codeSize = dataStream.ReadByte();
            // GIF LZW codes are at most 12 bits wide, so a starting code size above 11 cannot be
            // decoded.
            if (codeSize == -1 || codeSize > 11)
                return false;
            int blockSize = dataStream.ReadByte();
            byte[] block = new byte[255];
            // Sub-blocks are a length byte followed by that many bytes. A zero length, or -1 at
            // the end of the stream, ends the data.
            for (; blockSize > 0; blockSize = dataStream.ReadByte())
            {
                if (dataStream.Read(block, 0, blockSize) == blockSize)
                    imageData.Write(block, 0, blockSize);
                else
                    return false;
            }
            // Rewinds so decoding starts from the first data byte.
            imageData.Position = 0;
            return true;
        }

        internal PdfCosStream ConvertToCosImage(bool outlineImage)
        {
            PdfCosStream dictionary = new PdfCosStream();
            dictionary[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
            dictionary[PdfNames.Subtype] = (PdfCosObject)PdfNames.Image;
            dictionary[PdfNames.Width] = (PdfCosObject)new PdfCosNumber(Width);
            dictionary[PdfNames.Height] = (PdfCosObject)new PdfCosNumber(Height);
            dictionary[PdfNames.BitsPerComponent] = (PdfCosObject)new PdfCosNumber(8);
            dictionary.InternalStream = Filter.Compress(GetDecompresedMemoryStream());

            // A Mask array [t t] hides exactly the pixels that use palette index t.
            if (transparentIndex != -1)
            {
                PdfCosArray maskArray = new PdfCosArray();
                maskArray.Add(new PdfCosNumber(transparentIndex));
                maskArray.Add(new PdfCosNumber(transparentIndex));
                dictionary[PdfNames.Mask] = (PdfCosObject)maskArray;
            }
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
            stream.InternalStream = Filter.Compress(new MemoryStream(palette));
            PdfCosArray array = new PdfCosArray();
            array.Add(PdfNames.Indexed);
            array.Add(PdfNames.DeviceRGB);
            // The highest valid index is the entry count minus one, so 255 for a 768-byte palette.
            array.Add(new PdfCosNumber((palette.Length / 3) - 1));
            array.Add(stream);
            dictionary[PdfNames.ColorSpace] = (PdfCosObject)array;
            return dictionary;
        }

        /// <summary>
        /// Decodes the LZW data into width * height index bytes. Codes are read least-significant
        /// bit first from datum, and each code's string is unwound through prefix and suffix onto
        /// pixelStack, then written out in reverse.
        /// </summary>
        private PdfStream GetDecompresedMemoryStream()
        {
            PdfMemoryStream stream = new PdfMemoryStream(width * height);
            int pixelCount = width * height;
            int dataSize = codeSize + 1;
            // With codeSize 8, clear is 256, end is 257, the first free code is 258, and codes
            // start 9 bits wide.
            int clearCode = 1 << codeSize;
            int endCode = clearCode + 1;
            int available = endCode + 1;
            int code = -1;
            int oldCode = -1;
            int codeMask = (1 << dataSize) - 1;
            int bits = 0;
            int[] prefix = new int[0x1000];
            int[] suffix = new int[0x1000];
            int[] pixelStack = new int[0x1001];
            int stackTop = 0;
            int pixelIndex = 0;
            int datum = 0;
            int first = 0;
            int inCode = -1;
            for (code = 0; code < clearCode; code++)
            {
                prefix[code] = 0;
                suffix[code] = (byte)code;
            }
            while (pixelIndex < pixelCount)
            {
                if (stackTop == 0)
                {
                    // Keeps adding whole bytes until there are enough bits for one code.
                    if (bits < dataSize)
                    {
                        datum += imageData.ReadByte() << bits;
                        bits += 8;
                    }
                    else
                    {
                        code = datum & codeMask;
                        datum = datum >> dataSize;
                        bits -= dataSize;
                        // The end code or a code past the next free one stops decoding early.
                        if (code > available || code == endCode)
                            break;
                        if (code == clearCode)
                        {
                            dataSize = codeSize + 1;
                            codeMask = (1 << dataSize) - 1;
                            available = clearCode + 2;
                            oldCode = -1;
                            continue;
                        }
                        if (oldCode == -1)
                        {
                            pixelStack[stackTop++] = suffix[code];
                            oldCode = code;
                            first = code;
                            continue;
                        }
                        inCode = code;
                        // A code equal to the next free one refers to the string being defined:
                        // the previous string plus its own first pixel.
                        if (code == available)
                        {
                            pixelStack[stackTop++] = (byte)first;
                            code = oldCode;
                        }
                        for (; code > clearCode; code = prefix[code])
                        {
                            pixelStack[stackTop++] = suffix[code];
                        }
                        first = suffix[code];
                        pixelStack[stackTop++] = suffix[code];
                        if (available < 0x1000)
                        {
                            prefix[available] = oldCode;
                            suffix[available] = first;
                            available++;
                            // The code width grows when the table fills the current mask: at 512
                            // entries codes go from 9 to 10 bits. Growth stops at 4096 entries.
                            if (available == (codeMask + 1) && available < 0x1000)
                            {
                                dataSize++;
                                codeMask = (1 << dataSize) - 1;
                            }
                        }
                        oldCode = inCode;
                    }
                }
                else
                {
                    stackTop--;
                    stream.WriteByte((byte)pixelStack[stackTop]);
                    pixelIndex++;
                }
            }
            // Interlaced rows arrive in four passes, starting at rows 0, 4, 2 and 1 with steps of
            // 8, 8, 4 and 2. For a height of 10, the passes hold rows {0, 8}, {4}, {2, 6} and {1,
            // 3, 5, 7, 9}.
            if (interlace)
            {
                byte[] buffer = stream.Buffer;
                byte[] deinterlaced = new byte[pixelCount];
                int[] passes = new int[8]
                {
                                0, 8, 4, 8, 2, 4, 1, 2
                };
                int passRows = 0;
                int sourceRow = 0;
                for (int i = 0; i < 4; i++)
                {
                    passRows = (height - passes[2 * i] + passes[(2 * i) + 1] - 1) / passes[(2 * i) + 1];
                    for (int j = 0; j < passRows; j++)
                    {
                        Buffer.BlockCopy(buffer, sourceRow * width, deinterlaced, (passes[2 * i] + passes[(2 * i) + 1] * j) * width, width);
                        sourceRow++;
                    }
                }
                // The deinterlaced rows are copied back into the stream's own buffer, which is
                // then returned rewound.
                Buffer.BlockCopy(deinterlaced, 0, buffer, 0, pixelCount);
            }
            stream.Position = 0;
            return stream;
        }
    }
}
