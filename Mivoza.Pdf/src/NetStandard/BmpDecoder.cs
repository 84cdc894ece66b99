/*
 * Reads an uncompressed bitmap from a seekable stream into PDF image data. Decode parses the
 * headers, reads any palette and converts each row into top-to-bottom pixel bytes in imageStorage,
 * moving 32-bit alpha into alphaStorage. CreateImageStream must run after Decode: it describes the
 * collected bytes with width, height, bits per component and a color space, Flate-compresses them
 * and attaches the alpha as a soft mask. Every seek is absolute, so the stream must start at the
 * bitmap's first byte. IsPng is a separate check of the first eight bytes.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging.Bmp;

using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    class BmpDecoder
    {
        private int width;
        private int height;
        private int bitDepth;
        private byte[] palette;
        /// <summary>
        /// Created only for 32-bit images; CreateImageStream adds a soft mask only when this is not
        /// null.
        /// </summary>
        private PdfBlockStream alphaStorage;
        private PdfBlockStream imageStorage;

        internal BmpDecoder()
        {
            this.imageStorage = new PdfBlockStream();
        }

        internal void Decode(Stream dataStream)
        {
            // The reader and dataStream share one position: header fields are read through the
            // reader, and rows are read straight from the stream after each seek.
            BinaryReader reader = new BinaryReader(dataStream);

            // Check if it is not Bitmap using simple test
            if (reader.ReadInt16() != 0x4D42)
                throw new BmpDecodeException("Invalid bitmap image.");

            // Skip header
            reader.ReadBytes(8);

            // Absolute offset of the pixel data, used as the base of every row seek.
            int nOffBits = reader.ReadInt32();
            int nSize = reader.ReadInt32();

            this.width = reader.ReadInt32();
            this.height = reader.ReadInt32();
            // rowOrder[i] is the stored row index that becomes output row i, so output is always
            // written top row first.
            int[] rowOrder = new int[Math.Abs(this.height)];
            int index;

            // Rows are stored bottom-up unless the height is negative
            if (this.height < 0)
            {
                // Top-down bitmaps keep their stored order, and the height is made positive for
                // the image dictionary.
                this.height = -this.height;
                for (index = 0; index < this.height; index++)
                {
                    rowOrder[index] = index;
                }
            }
            else
            {
                for (index = 0; index < this.height; index++)
                {
                    // A positive height means rows are stored bottom-up, so a height of 3 gives
                    // the order 2, 1, 0.
                    rowOrder[index] = (this.height - index) - 1;
                }
            }

            // Skip one word
            reader.ReadInt16();

            // Read bit pre pixel
            this.bitDepth = reader.ReadInt16();

            // Skip some bytes
            reader.ReadBytes(0x18);
            // Color table follows the info header, whose size is nSize
            reader.BaseStream.Seek(14 + nSize, SeekOrigin.Begin);
            if ((this.bitDepth == 1) || (this.bitDepth == 4) || (this.bitDepth == 8))
            {
                // Palette depths have 2, 16 or 256 entries, each stored as four bytes in blue,
                // green, red, unused order and kept as three RGB bytes.
                int colorCount = (int)Math.Pow(2.0, (double)this.bitDepth);
                this.palette = new byte[3 * colorCount];
                for (index = 0; index < colorCount; index++)
                {
                    this.palette[(3 * index) + 2] = reader.ReadByte();
                    this.palette[(3 * index) + 1] = reader.ReadByte();
                    this.palette[(3 * index)] = reader.ReadByte();
                    reader.ReadByte();
                }
            }

            // Seek just after headers
            reader.BaseStream.Seek(nOffBits, SeekOrigin.Begin);
            switch (this.bitDepth)
            {
                case 16:
                    {
                        // Each stored row is padded to a multiple of four bytes: at 16 bits, width
                        // 5 gives 10 bytes, padded to 12.
                        int count = 2 * this.width;
                        if ((count % 4) != 0)
                        {
                            count += 4 - (count % 4);
                        }
                        byte[] rowBuffer = new byte[count];
                        byte[] rgbBuffer = new byte[3 * this.width];
                        foreach (int row in rowOrder)
                        {
                            // Each row is found by its stored index times the padded stride, so
                            // rows can be read in any order.
                            reader.BaseStream.Seek((long)(nOffBits + (row * count)), SeekOrigin.Begin);
                            dataStream.Read(rowBuffer, 0, count);
                            for (index = 0; index < this.width; index++)
                            {
                                int src = 2 * index;
                                int dst = 3 * index;
                                // Pixels are little-endian 5-5-5 words, and each 5-bit channel is
                                // scaled to 0–255 and truncated, so 31 gives 255 and 16 gives 131.
                                int pixel = rowBuffer[src] + (rowBuffer[src + 1] * 0x100);
                                rgbBuffer[dst] = (byte)(((pixel & 0x7c00) >> 10) / 31f * 255f);
                                rgbBuffer[dst + 1] = (byte)(((pixel & 0x3e0) >> 5) / 31f * 255f);
                                rgbBuffer[dst + 2] = (byte)((pixel & 0x1f) / 31f * 255f);
                            }
                            imageStorage.Write(rgbBuffer, 0, rgbBuffer.Length);
                        }
                        break;
                    }
                case 24:
                    {
                        // Width 5 gives 15 bytes, padded to 16; each pixel's blue, green and red
                        // bytes are reversed into RGB order.
                        int count = 3 * this.width;
                        if ((count % 4) != 0)
                        {
                            count += 4 - (count % 4);
                        }
                        byte[] rowBuffer = new byte[count];
                        byte[] rgbBuffer = new byte[3 * this.width];
                        foreach (int row in rowOrder)
                        {
                            reader.BaseStream.Seek((long)(nOffBits + (row * count)), SeekOrigin.Begin);
                            dataStream.Read(rowBuffer, 0, count);
                            for (index = 0; index < this.width; index++)
                            {
                                int src = 3 * index;
                                int dst = 3 * index;
                                rgbBuffer[dst] = rowBuffer[src + 2];
                                rgbBuffer[dst + 1] = rowBuffer[src + 1];
                                rgbBuffer[dst + 2] = rowBuffer[src];
                            }
                            imageStorage.Write(rgbBuffer, 0, rgbBuffer.Length);
                        }
                        break;
                    }
                case 8:
                    {
                        // Index depths copy the palette indices unchanged and drop only the row
                        // padding; the colors come from the palette in CreateImageStream.
                        int count = this.width;
                        if ((count % 4) != 0)
                        {
                            count += 4 - (count % 4);
                        }
                        byte[] rowBuffer = new byte[count];
                        foreach (int row in rowOrder)
                        {
                            reader.BaseStream.Seek((long)(nOffBits + (row * count)), SeekOrigin.Begin);
                            dataStream.Read(rowBuffer, 0, count);
                            imageStorage.Write(rowBuffer, 0, this.width);
                        }
                        break;
                    }
                case 4:
                    {
                        // Two pixels share a byte, so width 5 needs 3 data bytes per row and a
                        // 4-byte stride.
                        int count = (this.width + 1) / 2;
                        if ((count % 4) != 0)
                        {
                            count += 4 - (count % 4);
                        }
                        byte[] rowBuffer = new byte[count];
                        int len = (this.width + 1) / 2;
                        foreach (int row in rowOrder)
                        {
                            reader.BaseStream.Seek((long)(nOffBits + (row * count)), SeekOrigin.Begin);
                            dataStream.Read(rowBuffer, 0, count);
                            imageStorage.Write(rowBuffer, 0, len);
                        }
                        break;
                    }
                case 1:
                    {
                        // Eight pixels share a byte, so width 10 needs 2 data bytes and a 4-byte
                        // stride.
                        int len = (this.width + 7) / 8;
                        int dataLength = len;
                        if ((len % 4) != 0)
                        {
                            len += 4 - (len % 4);
                        }
                        byte[] rowBuffer = new byte[len];
                        foreach (int row in rowOrder)
                        {
                            reader.BaseStream.Seek((long)(nOffBits + (row * len)), SeekOrigin.Begin);
                            dataStream.Read(rowBuffer, 0, len);
                            imageStorage.Write(rowBuffer, 0, dataLength);
                        }
                        break;
                    }
                case 32:
                    {
                        alphaStorage = new PdfBlockStream();

                        // Four bytes per pixel need no padding; the fourth byte of each pixel goes
                        // to the alpha row, and the other three are reordered to RGB.
                        int count = 4 * width;
                        byte[] rgbArray = new byte[count];
                        byte[] bgrArray = new byte[3 * width];
                        byte[] alpha = new byte[width];
                        foreach (int row in rowOrder)
                        {
                            reader.BaseStream.Seek(nOffBits + (row * count), SeekOrigin.Begin);
                            dataStream.Read(rgbArray, 0, count);
                            for (index = 0; index < width; index++)
                            {
                                int src = 4 * index;
                                int inv = 3 * index;
                                bgrArray[inv] = rgbArray[src + 2];
                                bgrArray[inv + 1] = rgbArray[src + 1];
                                bgrArray[inv + 2] = rgbArray[src];
                                alpha[index] = rgbArray[src + 3];
                            }
                            imageStorage.Write(bgrArray, 0, bgrArray.Length);
                            // Color and alpha rows are written in step, so row i of each store
                            // belongs to the same image row.
                            alphaStorage.Write(alpha, 0, alpha.Length);
                        }
                        break;
                    }
            }
        }

        internal PdfCosStream CreateImageStream()
        {
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Subtype] = (PdfCosObject)PdfNames.Image;
            stream[PdfNames.Width] = (PdfCosObject)new PdfCosNumber(width);
            stream[PdfNames.Height] = (PdfCosObject)new PdfCosNumber(height);
            // Depths 16 and 32 were expanded to 8-bit RGB during Decode, so only the index depths
            // keep their own bit count.
            stream[PdfNames.BitsPerComponent] = (PdfCosObject)new PdfCosNumber((bitDepth <= 8) ? bitDepth : 8);
            // Rewinds the collected pixels so that compression starts at the first row.
            imageStorage.Position = 0;
            switch (bitDepth)
            {
                case 1:
                    PdfCosArray array = new PdfCosArray();
                    array.Add(PdfNames.Indexed);
                    array.Add(PdfNames.DeviceRGB);
                    // The 1 is the highest palette index, giving a two-entry table taken from the
                    // palette read in Decode.
                    array.Add(new PdfCosNumber(1));
                    array.Add(new PdfCosBinaryString(palette));
                    stream[PdfNames.ColorSpace] = (PdfCosObject)array;
                    break;

                case 4:
                case 8:
                    PdfIndexedColorSpace space = new PdfIndexedColorSpace();
                    space.BaseColorSpace = new PdfRgbColorSpace();
                    // 4-bit gives 16 colors and 8-bit gives 256, matching the palette size read in
                    // Decode.
                    space.ColorCount = 1 << bitDepth;
                    space.ColorTable = palette;
                    stream[PdfNames.ColorSpace] = space.CosObject;
                    break;

                case 16:
                case 24:
                case 32:
                    stream[PdfNames.ColorSpace] = (PdfCosObject)PdfNames.DeviceRGB;
                    break;
            }
            stream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
            // The compressed pixel data becomes the stream content under the FlateDecode filter
            // entry set above.
            stream.InternalStream = Filter.Compress(imageStorage);
            if (alphaStorage != null)
            {
                // The alpha bytes become an 8-bit gray image of the same size, linked as the main
                // image's soft mask.
                PdfCosStream alphaStream = new PdfCosStream();
                alphaStream[PdfNames.Width] = (PdfCosObject)new PdfCosNumber(width);
                alphaStream[PdfNames.Height] = (PdfCosObject)new PdfCosNumber(height);
                alphaStream[PdfNames.BitsPerComponent] = (PdfCosObject)new PdfCosNumber(8);
                alphaStream[PdfNames.Subtype] = (PdfCosObject)PdfNames.Image;
                alphaStream[PdfNames.ColorSpace] = (PdfCosObject)PdfNames.DeviceGray;
                alphaStream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
                alphaStream.InternalStream = Filter.Compress(alphaStorage);
                stream[PdfNames.SMask] = (PdfCosObject)alphaStream;
            }

            return stream;
        }

        /// <summary>
        /// Compares the first eight bytes with the PNG file signature and consumes up to eight
        /// bytes, so the caller must rewind the stream before decoding.
        /// </summary>
        internal static bool IsPng(Stream dataStream)
        {
            byte[] buffer = new byte[8];
            dataStream.Read(buffer, 0, 8);
            return ((((((buffer[0] == 0x89) && (buffer[1] == 80)) && ((buffer[2] == 0x4e) && (buffer[3] == 0x47))) && ((buffer[4] == 13) && (buffer[5] == 10))) && (buffer[6] == 0x1a)) && (buffer[7] == 10));
        }
    }
}
