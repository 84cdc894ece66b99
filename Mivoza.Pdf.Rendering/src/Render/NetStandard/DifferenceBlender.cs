/*
 * Blends source pixels onto destination pixels with the difference blend mode, one pixel at a
 * time, under a per-pixel coverage mask. Four overloads cover two destination layouts, packed ints
 * or four bytes per pixel. The source is either a matching run of pixels or one packed color
 * applied to every pixel. Each pixel goes through the same steps. It is skipped when its mask byte
 * is zero. All four source channels are scaled by a partial mask. The pixel is skipped when the
 * scaled source alpha is zero. Otherwise colors and alpha are combined with premultiplied integer
 * math.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class DifferenceBlender : Blender
    {
        public DifferenceBlender() { }

        /// <summary>
        /// Packed ints carry alpha in bits 24-31 and the three colors in bits 16-23, 8-15 and 0-7.
        /// The result is written back in the same packing.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, 
            int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                // count is the pixel count. Each of the destination, source and mask is read
                // from its own start offset, so the caller must ensure all three hold count
                // pixels from there.
                for (int i = 0; i < count; i++)
                {
                    // A zero mask byte leaves the destination pixel untouched.
                    if (mask[maskOffset + i] != 0)
                    {
                        byte a, b, c, e;
                        byte aa = (byte)(source[sourceOffset + i] >> 24 & 0xFF);
                        byte bb = (byte)(source[sourceOffset + i] >> 16 & 0xFF);
                        byte cc = (byte)(source[sourceOffset + i] >> 8 & 0xFF);
                        byte ee = (byte)(source[sourceOffset + i] & 0xFF);
                        // (v*m+255)>>8 approximates v*m/255 in integer math. For example, v 200
                        // and m 128 give 25855>>8 = 100. A mask of 255 would return v unchanged,
                        // so the scaling is skipped.
                        if (mask[maskOffset + i] < 255)
                        {
                            bb = (byte)(bb * mask[maskOffset + i] + 255 >> 8);
                            cc = (byte)(cc * mask[maskOffset + i] + 255 >> 8);
                            ee = (byte)(ee * mask[maskOffset + i] + 255 >> 8);
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        // A fully transparent source changes nothing, so the destination is
                        // neither read nor written. This includes a source made transparent by the
                        // mask.
                        if (aa != 0)
                        {
                            a = (byte)(destination[destinationOffset + i] >> 24 & 0xFF);
                            b = (byte)(destination[destinationOffset + i] >> 16 & 0xFF);
                            c = (byte)(destination[destinationOffset + i] >> 8 & 0xFF);
                            e = (byte)(destination[destinationOffset + i] & 0xFF);
                            // This is the premultiplied difference s + d - 2*min(s*da, d*sa)/255.
                            // With both alphas 255, s 200 and d 50, min(51000, 12750) = 12750 and
                            // (25500+255)>>8 = 100. That gives 200 + 50 - 100 = 150, which is |200
                            // - 50|.
                            b = (byte)(bb + b - (2 * Math.Min(bb * a, b * aa) + 255 >> 8));
                            c = (byte)(cc + c - (2 * Math.Min(cc * a, c * aa) + 255 >> 8));
                            e = (byte)(ee + e - (2 * Math.Min(ee * a, e * aa) + 255 >> 8));
                            // Result alpha is sa + da - sa*da/255, as in source-over. For example,
                            // sa 128 and da 128 give 128 + 128 - 64 = 192.
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            // Channels are reassembled by addition. Each is a single byte, so the
                            // shifted parts never overlap.
                            destination[destinationOffset + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same per-pixel steps as the array overload, but one packed source color
        /// serves all count pixels. Only the mask and the destination advance with i.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, 
            int source, byte[] mask, int maskOffset)
        {
            {
                for (int i = 0; i < count; i++)
                {
                    if (mask[maskOffset + i] != 0)
                    {
                        byte a, b, c, e;
                        // The source channels are unpacked again for each pixel because the mask
                        // scaling below overwrites them.
                        byte aa = (byte)(source >> 24 & 0xFF);
                        byte bb = (byte)(source >> 16 & 0xFF);
                        byte cc = (byte)(source >> 8 & 0xFF);
                        byte ee = (byte)(source & 0xFF);
                        if (mask[maskOffset + i] < 255)
                        {
                            bb = (byte)(bb * mask[maskOffset + i] + 255 >> 8);
                            cc = (byte)(cc * mask[maskOffset + i] + 255 >> 8);
                            ee = (byte)(ee * mask[maskOffset + i] + 255 >> 8);
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            a = (byte)(destination[destinationOffset + i] >> 24 & 0xFF);
                            b = (byte)(destination[destinationOffset + i] >> 16 & 0xFF);
                            c = (byte)(destination[destinationOffset + i] >> 8 & 0xFF);
                            e = (byte)(destination[destinationOffset + i] & 0xFF);
                            b = (byte)(bb + b - (2 * Math.Min(a * bb, b * aa) + 255 >> 8));
                            c = (byte)(cc + c - (2 * Math.Min(a * cc, c * aa) + 255 >> 8));
                            e = (byte)(ee + e - (2 * Math.Min(a * ee, e * aa) + 255 >> 8));
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            destination[destinationOffset + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Byte buffers store four bytes per pixel with alpha last, so pixel i starts at offset +
        /// 4*i in both destination and source. The mask still uses one byte per pixel.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, 
            byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                for (int i = 0; i < count; i++)
                {
                    if (mask[maskOffset + i] != 0)
                    {
                        byte a, b, c, e;
                        byte bb = source[sourceOffset + 4 * i];
                        byte cc = source[sourceOffset + 4 * i + 1];
                        byte ee = source[sourceOffset + 4 * i + 2];
                        // Here dd is the source alpha. It plays the role that aa has in the
                        // packed-int overloads.
                        byte dd = source[sourceOffset + 4 * i + 3];
                        if (mask[maskOffset + i] < 255)
                        {
                            bb = (byte)(bb * mask[maskOffset + i] + 255 >> 8);
                            cc = (byte)(cc * mask[maskOffset + i] + 255 >> 8);
                            ee = (byte)(ee * mask[maskOffset + i] + 255 >> 8);
                            dd = (byte)(dd * mask[maskOffset + i] + 255 >> 8);
                        }
                        
                        if (dd != 0)
                        {
                            b = destination[destinationOffset + 4 * i];
                            c = destination[destinationOffset + 4 * i + 1];
                            e = destination[destinationOffset + 4 * i + 2];
                            a = destination[destinationOffset + 4 * i + 3];
                            // This is the same difference formula, with a as the destination alpha
                            // read from the fourth byte.
                            b = (byte)(bb + b - (2 * Math.Min(bb * a, b * dd) + 255 >> 8));
                            c = (byte)(cc + c - (2 * Math.Min(cc * a, c * dd) + 255 >> 8));
                            e = (byte)(ee + e - (2 * Math.Min(ee * a, e * dd) + 255 >> 8));
                            a = (byte)(dd + a - (dd * a + 255 >> 8));
                            destination[destinationOffset + 4 * i] = b;
                            destination[destinationOffset + 4 * i + 1] = c;
                            destination[destinationOffset + 4 * i + 2] = e;
                            destination[destinationOffset + 4 * i + 3] = a;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes one packed source color and a four-byte-per-pixel destination. The color's bits
        /// 16-23, 8-15 and 0-7 pair with bytes 0, 1 and 2 of each pixel, and its alpha pairs with
        /// byte 3.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, 
            int source, byte[] mask, int maskOffset)
        {
            {
                for (int i = 0; i < count; i++)
                {
                    if (mask[maskOffset + i] != 0)
                    {
                        byte a, b, c, e;
                        byte aa = (byte)(source >> 24 & 0xFF);
                        byte bb = (byte)(source >> 16 & 0xFF);
                        byte cc = (byte)(source >> 8 & 0xFF);
                        byte ee = (byte)(source & 0xFF);
                        if (mask[maskOffset + i] < 255)
                        {
                            bb = (byte)(bb * mask[maskOffset + i] + 255 >> 8);
                            cc = (byte)(cc * mask[maskOffset + i] + 255 >> 8);
                            ee = (byte)(ee * mask[maskOffset + i] + 255 >> 8);
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            b = destination[destinationOffset + 4 * i];
                            c = destination[destinationOffset + 4 * i + 1];
                            e = destination[destinationOffset + 4 * i + 2];
                            a = destination[destinationOffset + 4 * i + 3];
                            b = (byte)(bb + b - (2 * Math.Min(a * bb, b * aa) + 255 >> 8));
                            c = (byte)(cc + c - (2 * Math.Min(a * cc, c * aa) + 255 >> 8));
                            e = (byte)(ee + e - (2 * Math.Min(a * ee, e * aa) + 255 >> 8));
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            // Bytes are stored back in the order they were read, so the
                            // destination keeps its layout.
                            destination[destinationOffset + 4 * i] = b;
                            destination[destinationOffset + 4 * i + 1] = c;
                            destination[destinationOffset + 4 * i + 2] = e;
                            destination[destinationOffset + 4 * i + 3] = a;
                        }
                    }
                }
            }
        }
    }
}
