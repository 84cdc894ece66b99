/*
 * Unpacks gray samples of 1 to 16 bits and indexed samples of 1 to 8 bits into one byte per pixel,
 * read straight from the image stream. Both providers compute bytesPerLine once in the constructor
 * from the bit depth, padding each row to a whole byte. Each GetPixelsAt then seeks to y *
 * bytesPerLine plus the byte holding x, reads only the bytes the run spans, and shifts each sample
 * out. GrayPixelProvider scales samples to 0..255 and, unless it is a mask, pairs each one with an
 * opaque alpha; a mask gets one byte per pixel. IndexedPixelProvider keeps the raw palette index
 * and sets alpha from a chroma-key range.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class GrayPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
    {
        /// <summary>
        /// Row stride in bytes, fixed by BitsPerComponent; any depth not listed leaves it at 0.
        /// </summary>
        private int bytesPerLine;
        /// <summary>
        /// Byte position of the current run's first sample, overwritten on every GetPixelsAt call.
        /// </summary>
        private int offset;

        internal GrayPixelProvider(Mivoza.Pdf.Content.PdfVisualImage image, bool mask)
            : base(image)
        {
            switch (image.BitsPerComponent)
            {
                case 1:
                    // 1-bit rows round up to whole bytes: a width of 10 gives (10 + 7) / 8 = 2.
                    bytesPerLine = (image.Width + 7) / 8;
                    break;
                case 2:
                    bytesPerLine = (image.Width + 3) / 4;
                    break;
                case 4:
                    bytesPerLine = (image.Width + 1) / 2;
                    break;
                case 8:
                    bytesPerLine = image.Width;
                    break;
                case 16:
                    bytesPerLine = 2 * image.Width;
                    break;
            }

            // Stored here so that GetPixelsAt picks the mask layout. CreatePixelProvider sets the
            // same field again afterwards.
            isMask = mask;
        }

        internal override void GetPixelAt(int x, int y, byte[] outValue, int outPos)
        {
            // A single pixel is a run of one, so it fills two bytes at outPos, or one byte for a
            // mask.
            GetPixelsAt(x, y, 1, outValue, outPos);
        }

        internal override void GetPixelsAt(int x, int y, int count, byte[] outValues, int outPos)
        {
            if (image.BitsPerComponent == 1)
            {
                // Reads one byte more than count alone needs, because a run starting mid-byte
                // spills into a further byte. For example, x % 8 = 6 and count = 4 touch two
                // bytes, while (4 + 7) / 8 = 1.
                int bytes = (count + 7) / 8 + 1;

                byte[] buffer = new byte[bytes];

                offset = y * bytesPerLine + (x / 8);

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                if (!IsMask)
                {
                    int j = 0;
                    for (int count1 = 0; count1 < count; count1++)
                    {
                        // Takes the bit at position x % 8, counted from the most significant end,
                        // expands it to 0 or 255, and writes it next to an alpha of 255.
                        outValues[outPos + 2 * count1] = (byte)(((buffer[j] >> (7 - (x % 8))) & 1) * 255);
                        outValues[outPos + 2 * count1 + 1] = 255;
                        // x is advanced locally so the bit position follows each pixel, and j
                        // moves to the next buffer byte each time x reaches a multiple of 8.
                        x++;
                        if ((x % 8) == 0 && x != 0)
                        {
                            j++;
                        }
                    }
                }
                else
                {
                    int j = 0;
                    for (int count1 = 0; count1 < count; count1++)
                    {
                        // Mask output is one byte per pixel, with no alpha.
                        outValues[outPos + count1] = (byte)(((buffer[j] >> (7 - (x % 8))) & 1) * 255);
                        x++;
                        if ((x % 8) == 0 && x != 0)
                        {
                            j++;
                        }
                    }
                }
            }
            else if (image.BitsPerComponent == 2)
            {
                // Counts the bytes the run spans, including the leading samples in the first byte:
                // x = 3 and count = 2 give (3 + 2 + 3) / 4 = 2.
                int bytes = (x % 4 + count + 3) / 4;

                byte[] buffer = new byte[bytes];

                offset = y * bytesPerLine + (x / 4);

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                if (!IsMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Two-bit values 0..3 are scaled by 85 to 0, 85, 170 and 255. The bit
                        // position and the byte index both use (i + x) so the run can start
                        // mid-byte.
                        outValues[outPos + 2 * i] = (byte)(((buffer[(i + x % 4) / 4] >> (2 * (3 - ((i + x) % 4)))) & 3) * 85);
                        outValues[outPos + 2 * i + 1] = 255;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        outValues[outPos + i] = (byte)(((buffer[(i + x % 4) / 4] >> (2 * (3 - ((i + x) % 4)))) & 3) * 85);
                    }
                }
            }
            else if (image.BitsPerComponent == 4)
            {
                // With x = 1 and count = 2, the run starts on the low nibble of one byte and ends
                // on the high nibble of the next, so (1 + 2 + 1) / 2 = 2 bytes.
                int bytes = (x % 2 + count + 1) / 2;

                byte[] buffer = new byte[bytes];

                offset = y * bytesPerLine + (x / 2);

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                if (!isMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // The high nibble comes first. It is taken from (i + x), so the read may
                        // start on either nibble.
                        outValues[outPos + 2 * i] = (byte)((buffer[(i + x % 2) / 2] >> (4 * (1 - ((i + x) % 2)))) & 15);
                        // Adding the nibble to itself shifted left by four multiplies it by 17, so
                        // 0xA becomes 0xAA (170) and 15 becomes 255.
                        outValues[outPos + 2 * i] = (byte)(outValues[outPos + 2 * i] + (outValues[outPos + 2 * i] << 4));
                        outValues[outPos + 2 * i + 1] = 255;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        outValues[outPos + i] = (byte)((buffer[(i + x % 2) / 2] >> (4 * (1 - ((i + x) % 2)))) & 15);
                        outValues[outPos + i] = (byte)(outValues[outPos + i] + (outValues[outPos + i] << 4));
                    }
                }
            }
            else if (image.BitsPerComponent == 8)
            {
                int bytes = count;

                byte[] buffer = new byte[bytes];

                // 8-bit samples are one byte per pixel, so the seek goes straight to the sample.
                offset = y * bytesPerLine + x;

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                if (!isMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        outValues[outPos + 2 * i] = buffer[i];
                        outValues[outPos + 2 * i + 1] = 255;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        outValues[outPos + i] = buffer[i];
                    }
                }
            }
            else if (image.BitsPerComponent == 16)
            {
                int bytes = 2 * count;

                byte[] buffer = new byte[bytes];

                // 16-bit samples are two bytes each, big-endian.
                offset = y * bytesPerLine + x * 2;

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                if (!isMask)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Keeps the high byte of each sample: 0xFF, 0x80 gives 65408 / 256 = 255.
                        outValues[outPos + 2 * i] = (byte)((buffer[2 * i] * 256 + buffer[2 * i + 1]) / 256);
                        outValues[outPos + 2 * i + 1] = 255;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        outValues[outPos + i] = (byte)((buffer[2 * i] * 256 + buffer[2 * i + 1]) / 256);
                    }
                }
            }
        }
    }

    internal class IndexedPixelProvider : Mivoza.Pdf.Rendering.Core.PixelProviders.PixelProvider
    {
        /// <summary>
        /// Row stride per bit depth, worked out as in GrayPixelProvider. GetPixelsAt handles only
        /// 1, 2, 4 and 8 bits and writes nothing for other depths.
        /// </summary>
        private int bytesPerLine;
        private int offset;

        internal IndexedPixelProvider(Mivoza.Pdf.Content.PdfVisualImage image)
            : base(image)
        {
            switch (image.BitsPerComponent)
            {
                case 1:
                    bytesPerLine = (image.Width + 7) / 8;
                  break;
                case 2:
                    bytesPerLine = (image.Width + 3) / 4;
                    break;
                case 4:
                    bytesPerLine = (image.Width + 1) / 2;
                    break;
                case 8:
                    bytesPerLine = image.Width;
                    break;
            }
        }

        internal override void GetPixelAt(int x, int y, byte[] outValue, int outPos)
        {
            GetPixelsAt(x, y, 1, outValue, outPos);
        }

        internal override void GetPixelsAt(int x, int y, int count, byte[] outValues, int outPos)
        {
            // ChromaKeyMask is read as a min/max pair of palette indices. Without one, the pair
            // -1, -1 matches no index, because every index is at least 0, so all pixels stay
            // opaque.
            int[] chromaKeyMask = image.ChromaKeyMask;
            if (chromaKeyMask == null)
            {
                chromaKeyMask = new int[] { -1, -1 };
            }

            if (image.BitsPerComponent == 1)
            {
                // Covers bits x % 8 through x % 8 + count - 1 of the first byte read.
                int bytes = (x % 8 + count + 7) / 8;

                byte[] buffer = new byte[bytes];

                offset = y * bytesPerLine + (x / 8);

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);
                for (int count1 = 0; count1 < count; count1++)
                {
                    // The bit is taken from count1 + x, so a run may start at any bit of a
                    // byte.
                    outValues[outPos + 2 * count1] = (byte)((buffer[(count1 + x % 8) / 8] >> (7 - ((count1 + x) % 8))) & 1);
                    // Alpha is 0 when the index falls inside the chroma-key range and 255
                    // otherwise. Each pixel is written as index then alpha, two bytes.
                    outValues[outPos + 2 * count1 + 1] = (byte)((outValues[outPos + 2 * count1] >= chromaKeyMask[0] &&
                                                                outValues[outPos + 2 * count1] <= chromaKeyMask[1]) ? 0 : 255);
                }
            }
            else if (image.BitsPerComponent == 2)
            {
                int bytes = (x % 4 + count + 3) / 4;

                byte[] buffer = new byte[bytes];

                offset = y * bytesPerLine + (x / 4);

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                for (int i = 0; i < count; i++)
                {
                    // The 0..3 value is left unscaled because it is a palette index, not a gray
                    // level.
                    outValues[outPos + 2 * i] = (byte)((buffer[(i + x % 4) / 4] >> (2 * (3 - ((i + x) % 4)))) & 3);
                    outValues[outPos + 2 * i + 1] = (byte)((outValues[outPos + 2 * i] >= chromaKeyMask[0] &&
                                                                outValues[outPos + 2 * i] <= chromaKeyMask[1]) ? 0 : 255);
                }
            }
            else if (image.BitsPerComponent == 4)
            {
                int bytes = (x % 2 + count + 1) / 2;

                byte[] buffer = new byte[bytes];

                offset = y * bytesPerLine + (x / 2);

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                for (int i = 0; i < count; i++)
                {
                    // Takes the high nibble first, chosen from (i + x), and keeps it as 0..15.
                    outValues[outPos + 2 * i] = (byte)(buffer[(i + x % 2) / 2] >> (4 * (1 - ((i + x) % 2))) & 15);
                    outValues[outPos + 2 * i + 1] = (byte)((outValues[outPos + 2 * i] >= chromaKeyMask[0] &&
                                                                outValues[outPos + 2 * i] <= chromaKeyMask[1]) ? 0 : 255);
                }
            }
            else if (image.BitsPerComponent == 8)
            {
                int bytes = count;

                byte[] buffer = new byte[bytes];

                offset = y * bytesPerLine + x;

                image.ImageStream.Position = offset;

                int bytesRead = image.ImageStream.Read(buffer, 0, bytes);

                for (int i = 0; i < count; i++)
                {
                    outValues[outPos + 2 * i] = buffer[i];
                    outValues[outPos + 2 * i + 1] = (byte)((outValues[outPos + 2 * i] >= chromaKeyMask[0] &&
                                                            outValues[outPos + 2 * i] <= chromaKeyMask[1]) ? 0 : 255);
                }
            }
        }
    }
}
