/*
 * Blends source pixels into a destination buffer in place with the exclusion mode, one pixel per
 * mask byte. The four overloads cover packed ARGB ints versus 4-byte pixels, and a per-pixel
 * source versus one solid colour, but all run the same steps: skip pixels whose mask byte is 0,
 * scale every source channel including alpha by a partial mask, skip the pixel if the scaled alpha
 * is 0, then mix colours, merge alphas with the backdrop and write the result back. Callers supply
 * start offsets and a pixel count; the mask is read at maskOffset + i for pixel i, and nothing
 * past the count is touched.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Exclusion blend: a colour channel becomes s*ab + b*as - 2*s*b, plus the source and backdrop
    /// each kept where the other is transparent. All terms are scaled by 255 and divided back with
    /// a &gt;&gt; 8.
    /// </summary>
    internal class ExclusionBlender : Blender
    {
        public ExclusionBlender() { }

        /// <summary>
        /// Per-pixel source of packed ints: bits 24-31 are alpha and bits 16-23, 8-15 and 0-7 the
        /// three colour channels, in both the source and the destination array, each indexed from
        /// its own offset.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, 
            int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                for (int i = 0; i < count; i++)
                {
                    // A zero mask byte leaves the destination pixel exactly as it was.
                    if (mask[maskOffset + i] != 0)
                    {
                        byte a, b, c, e;
                        byte aa = (byte)(source[sourceOffset + i] >> 24 & 0xFF);
                        byte bb = (byte)(source[sourceOffset + i] >> 16 & 0xFF);
                        byte cc = (byte)(source[sourceOffset + i] >> 8 & 0xFF);
                        byte ee = (byte)(source[sourceOffset + i] & 0xFF);
                        // A full mask of 255 skips the scaling so opaque values stay exact.
                        // Otherwise each channel becomes (v * m + 255) >> 8, because + binds
                        // tighter than >>; for example 200 with mask 128 gives (25600 + 255) >> 8
                        // = 100.
                        if (mask[maskOffset + i] < 255)
                        {
                            bb = (byte)(bb * mask[maskOffset + i] + 255 >> 8);
                            cc = (byte)(cc * mask[maskOffset + i] + 255 >> 8);
                            ee = (byte)(ee * mask[maskOffset + i] + 255 >> 8);
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        // A source that is fully transparent after masking contributes nothing, so
                        // the destination pixel is neither read nor written.
                        if (aa != 0)
                        {
                            a = (byte)(destination[destinationOffset + i] >> 24 & 0xFF);
                            b = (byte)(destination[destinationOffset + i] >> 16 & 0xFF);
                            c = (byte)(destination[destinationOffset + i] >> 8 & 0xFF);
                            e = (byte)(destination[destinationOffset + i] & 0xFF);
                            // d and f are the backdrop and source transparency. They carry each
                            // side through unchanged where the other has no alpha.
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - aa);
                            // When both pixels are opaque, d and f are 0. Source 100 and backdrop
                            // 50 then give (25500 + 12750 - 10000 + 255) >> 8 = 111, close to 150
                            // - 2*100*50/255.
                            b = (byte)(bb * a + b * aa - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            // Because a + d and aa + f are both 255, each channel sum equals 255 *
                            // (s + b) - 2 * s * b, which stays between 0 and 65025, so the result
                            // after + 255 >> 8 always fits a byte; s = 255 and b = 0 give 255, s =
                            // b = 255 give 0.
                            c = (byte)(cc * a + c * aa - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * aa - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            // Alpha uses the same union rule as the other modes. It is computed
                            // after the colours because they still read the old a.
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            // An alpha above 127 sets the sign bit, so the packed int can be
                            // negative; the bit layout is the same one the unpacking above reads.
                            destination[destinationOffset + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exclusion with one solid ARGB colour applied under a per-pixel mask.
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
                        // The one packed colour is unpacked again for every pixel because a
                        // partial mask overwrites these local copies.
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
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - aa);
                            // The colour mix and alpha merge match the per-array overload,
                            // including the range argument that keeps every channel within a byte.
                            b = (byte)(bb * a + b * aa - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            c = (byte)(cc * a + c * aa - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * aa - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            destination[destinationOffset + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exclusion on 4-byte pixels. dd holds the source alpha taken from byte 3.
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
                        // Pixel i occupies bytes 4i to 4i + 3 after the offset while its mask byte
                        // is at maskOffset + i; bytes 0 to 2 are colours mixed byte for byte with
                        // the destination, and byte 3 is alpha.
                        byte bb = source[sourceOffset + 4 * i];
                        byte cc = source[sourceOffset + 4 * i + 1];
                        byte ee = source[sourceOffset + 4 * i + 2];
                        byte dd = source[sourceOffset + 4 * i + 3];
                        if (mask[maskOffset + i] < 255)
                        {
                            bb = (byte)(bb * mask[maskOffset + i] + 255 >> 8);
                            cc = (byte)(cc * mask[maskOffset + i] + 255 >> 8);
                            ee = (byte)(ee * mask[maskOffset + i] + 255 >> 8);
                            dd = (byte)(dd * mask[maskOffset + i] + 255 >> 8);
                        }
                        
                        // Zero scaled alpha leaves all four destination bytes untouched.
                        if (dd != 0)
                        {
                            b = destination[destinationOffset + 4 * i];
                            c = destination[destinationOffset + 4 * i + 1];
                            e = destination[destinationOffset + 4 * i + 2];
                            a = destination[destinationOffset + 4 * i + 3];
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - dd);
                            b = (byte)(bb * a + b * dd - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            c = (byte)(cc * a + c * dd - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * dd - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            // Union of the two alphas: source 128 over backdrop 128 gives 128 +
                            // 128 - ((16384 + 255) >> 8) = 256 - 64 = 192.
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
        /// Exclusion of a packed solid colour into a 4-byte buffer.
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
                        // Bits 16-23 of the packed colour are mixed with destination byte 0, bits
                        // 8-15 with byte 1 and bits 0-7 with byte 2, while bits 24-31 are the
                        // alpha merged into byte 3.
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
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - aa);
                            b = (byte)(bb * a + b * aa - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            c = (byte)(cc * a + c * aa - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * aa - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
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
