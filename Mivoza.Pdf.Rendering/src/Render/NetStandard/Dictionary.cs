/*
 * Reads pixel runs out of an image's decoded sample stream and repacks them as bytes for the
 * renderer. RgbPixelProvider seeks to a pixel, brings 16-, 8- or 4-bit RGB samples to one byte per
 * component, and writes four bytes per pixel (red, green, blue, alpha), with alpha cleared
 * wherever a chroma-key range matches. SeparationPixelProvider reads one-component samples: a
 * single pixel goes through the image's color space, while a run is copied out as value-and-alpha
 * pairs. Every read sets the stream position itself before reading, so a call does not depend on
 * where an earlier call left it. IndexLookupTable maps a ushort index to a stored value with a
 * bounds check.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class RgbPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
    {
        internal RgbPixelProvider(Mivoza.Pdf.Content.PdfVisualImage image)
            : base(image)
        {
        }

        /// <summary>
        /// Passes the work to the run reader with a count of one, so outValue needs four bytes
        /// starting at outPos.
        /// </summary>
        internal override void GetPixelAt(int x, int y, byte[] outValue, int outPos)
        {
            this.GetPixelsAt(x, y, 1, outValue, outPos);
        }

        internal override void GetPixelsAt(int x, int y, int count, byte[] outValues, int outPos)
        {
            // Holds one byte per component and three per pixel, whatever the source depth; each
            // branch below fills it.
            byte[] components = new byte[3 * count];
            if (image.BitsPerComponent == 16)
            {
                byte[] raw = new byte[6 * count];
                // 16-bit data is addressed at six bytes per pixel with no row padding, so the seek
                // is (y * Width + x) * 6.
                int offset = (y * image.Width + x) * 6;
                image.ImageStream.Position = offset;

                int i = image.ImageStream.Read(raw, 0, 6 * count);

                for (int h = 0; h < components.Length; h++)
                {
                    // Each big-endian 16-bit sample is divided by 256, which keeps its high byte:
                    // 0x12, 0x34 gives 4660 / 256 = 18, which is 0x12.
                    components[h] = (byte)((raw[2 * h] * 256 + raw[2 * h + 1]) / 256);
                }
            }
            else
            {
                if (image.BitsPerComponent == 8)
                {
                    int offset = (y * image.Width + x) * 3;
                    image.ImageStream.Position = offset;

                    image.ImageStream.Read(components, 0, 3 * count);
                }
                else
                {
                    if (image.BitsPerComponent == 4)
                    {
                        // 4-bit rows are padded to whole bytes: a width of 5 needs 15 nibbles, so
                        // (5 * 3 * 4 + 7) / 8 = 8 bytes per line.
                        int bytesPerLine = (image.Width * 3 * image.BitsPerComponent + 7) / 8;
                        // Pixel x starts at nibble 3 * x, and halving that gives its byte. For x =
                        // 3, nibble 9 is the low nibble of byte 4.
                        int offset = x * 3 / 2;
                        image.ImageStream.Position = y * bytesPerLine + offset;

                        bool high = true;
                        int nibble = 4;

                        int currentByte = 0;
                        int i = 0;

                        // When x is odd the first pixel starts on a low nibble, so i begins at -1.
                        // The loop still reads that byte but drops its high nibble.
                        if ((x % 2) == 1)
                        {
                            i = -1;
                        }
                        while (i < components.Length)
                        {
                            if (high)
                            {
                                currentByte = image.ImageStream.ReadByte();
                                nibble = 4;
                            }
                            if (i >= 0)
                            {
                                // Scales 0..15 up to 0..255. For example, 10 gives 255 * 10 / 15 =
                                // 170.
                                components[i] = (byte)(255 * ((currentByte >> nibble) & 0xF) / 15);
                            }
                            // After a high nibble, the low nibble comes from the same byte. The
                            // next pass then reads a new byte and resets nibble to 4.
                            high = !high;
                            nibble = 0;
                            i++;
                        }
                    }
                }
            }

            byte alpha = 255;
            int[] chromaKeyMask = image.ChromaKeyMask;

            for (int i = 0; i < count; i++)
            {
                alpha = 255;
                // ChromaKeyMask holds min/max pairs for red, green and blue. A pixel inside all
                // three ranges becomes fully transparent, and a null or short mask leaves every
                // pixel opaque.
                if (chromaKeyMask != null
                    && chromaKeyMask.Length >= 6
                    && components[3 * i] >= chromaKeyMask[0] && components[3 * i] <= chromaKeyMask[1]
                    && components[3 * i + 1] >= chromaKeyMask[2] && components[3 * i + 1] <= chromaKeyMask[3]
                    && components[3 * i + 2] >= chromaKeyMask[4] && components[3 * i + 2] <= chromaKeyMask[5])
                {
                    alpha = 0;
                }

                // Output is packed RGBA, four bytes per pixel, starting at outPos.
                outValues[outPos + 4 * i] = components[3 * i];
                outValues[outPos + 4 * i + 1] = components[3 * i + 1];
                outValues[outPos + 4 * i + 2] = components[3 * i + 2];
                outValues[outPos + 4 * i + 3] = alpha;
            }
        }
    }

    internal class SeparationPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
    {
        private Dictionary<byte, int> toDecimal;
        private double[] temp;

        internal SeparationPixelProvider(Mivoza.Pdf.Content.PdfVisualImage image)
            : base(image)
        {
            toDecimal = new Dictionary<byte, int>();
            temp = new double[1];
        }

        internal override void GetPixelAt(int x, int y, byte[] outValue, int outPos)
        {
            // Reads one byte per pixel at y * Width + x, whatever BitsPerComponent is, and hands
            // it to the color space as a tint in 0..1.
            int offset = y * image.Width + x;
            image.ImageStream.Position = offset;
            byte value = (byte)image.ImageStream.ReadByte();
            temp[0] = ((double)value) / 255;
            image.ColorSpace.ConvertToRgb(temp, 0, outValue, outPos);
            // Alpha goes in the fourth byte, so this path uses outPos through outPos + 3, with
            // ConvertToRgb writing from outPos.
            outValue[outPos + 3] = 255;
        }

        internal override void GetPixelsAt(int x, int y, int count, byte[] outValues, int outPos)
        {
            // Runs skip the color space and write two bytes per pixel, the raw sample and an alpha
            // of 255. Depths other than 1 and 8 write nothing.
            byte[] buffer = null;
            int bytesPerLine;
            switch (image.BitsPerComponent)
            {
                case 1:
                    // Allocates enough bytes to cover bits x % 8 through x % 8 + count - 1. For x
                    // = 5 and count = 10 that is (5 + 10 + 7) / 8 = 2.
                    buffer = new byte[(x % 8 + count + 7) / 8];
                    bytesPerLine = (image.Width + 7) / 8;

                    image.ImageStream.Position = y * bytesPerLine + (x / 8);

                    int j = image.ImageStream.Read(buffer, 0, buffer.Length);

                    for (int i = 0; i < count; i++)
                    {
                        int bit = i + x % 8;
                        // Bit index i + x % 8 counts from the most significant bit of the first
                        // byte read. A set bit becomes 255 and a clear one 0.
                        outValues[outPos] = (byte)(((buffer[bit / 8] >> (7 - (bit % 8))) & 1) * 255);
                        outValues[outPos + 1] = 255;
                        outPos += 2;
                    }
                    break;
                case 8:
                    buffer = new byte[count];
                    image.ImageStream.Position = y * image.Width + x;
                    int k = image.ImageStream.Read(buffer, 0, buffer.Length);

                    for (int i = 0; i < count; i++)
                    {
                        outValues[outPos] = buffer[i];
                        outValues[outPos + 1] = 255;
                        outPos += 2;
                    }
                    break;
            }
        }
    }

    internal class IndexLookupTable
    {
        internal uint start;
        internal ushort[] keys;
        internal ushort[] values;
        internal uint maxIndex;

        public IndexLookupTable()
        {
        }

        /// <summary>
        /// An index above maxIndex yields 0 instead of reading values, so values must hold at least
        /// maxIndex + 1 entries.
        /// </summary>
        internal ushort GetValue(ushort index)
        {
            ushort value = 0;
            if (index <= maxIndex)
            {
                value = values[index];
            }
            return value;
        }
    }
}
