/*
 * Blends rows of source pixels onto destination pixels in place with a dodge-style per-channel
 * formula, gated by a per-pixel byte mask. Overloads cover packed 32-bit ARGB integers, four-byte
 * RGBA buffers, three-byte RGB destinations without alpha, and one-byte gray destinations. Each
 * takes either a source buffer or one packed color used for every pixel. Every overload follows
 * the same steps: skip zero mask entries, scale source alpha by the mask, and skip pixels whose
 * scaled alpha is zero. It then computes each color channel with a two-branch formula and, where
 * the destination has alpha, combines the alphas.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Holds no fields, so an instance carries no state between calls; all work happens in the
    /// overridden blend methods.
    /// </summary>
    internal class ColorDodgeBlender : Blender
    {
        #region Constructors

        public ColorDodgeBlender() { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Blends count packed ARGB integers from source, starting at sourceOffset, into
        /// destination starting at destinationOffset; mask supplies one coverage byte per pixel
        /// from maskOffset. Pixels with zero coverage or zero effective alpha keep their old value.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            int i = 0;
            int index;
            byte sa;
            byte sr, sg, sb;
            byte na, rsa, rs;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                // One int holds a whole pixel, so the element index equals the pixel index.
                index = i * 1;
                // A zero mask byte means no coverage; the pixel is skipped before any source or
                // destination read.
                if (mask[maskOffset + i] != 0)
                {
                    // Packed layout is alpha in bits 24–31, red 16–23, green 8–15, blue 0–7;
                    // shifting and masking with 0xFF isolates each 8-bit field.
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xFF);
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xFF);
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xFF);
                    sb = (byte)((source[sourceOffset + index]) & 0xFF);
                    // Partial coverage scales alpha: (sa * mask + 255) >> 8 approximates sa * mask
                    // / 255, e.g. sa 200 and mask 128 give (25600 + 255) >> 8 = 100. A mask of 255
                    // skips this, so full coverage keeps alpha exactly.
                    if (mask[maskOffset + i] < 255)
                    {
                        sa = (byte)(((sa * mask[maskOffset + i]) + 255) >> 8);
                    }
                    // Scaling never turns a nonzero alpha into zero (sa and mask of at least 1
                    // give at least 256 before the shift), so this only skips source pixels whose
                    // alpha was already zero.
                    if (sa != 0)
                    {
                        na = (byte)((destination[destinationOffset + index] >> 24) & 0xFF);
                        nri = (byte)((destination[destinationOffset + index] >> 16) & 0xFF);
                        ngi = (byte)((destination[destinationOffset + index] >> 8) & 0xFF);
                        nbi = (byte)((destination[destinationOffset + index]) & 0xFF);
                        // rs and rsa are the complements 255 minus alpha of destination and
                        // source, weighting each color by the other layer's transparency.
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        // Products of one layer's color with the other layer's alpha; per channel,
                        // color·na + dest·sa is compared with sa·na to choose a branch.
                        int rsri = nri * sa;
                        int rsgi = ngi * sa;
                        int rsbi = nbi * sa;
                        int rarG = sr * na;
                        int ragG = sg * na;
                        int rabG = sb * na;
                        int rab = sa * na;
                        // When sr·na + nri·sa is at least sa·na the channel saturates to (sa·na +
                        // sr·rs + nri·rsa + 255) >> 8; with both alphas 255, sr 200 and nri 100,
                        // 51000 + 25500 = 76500 ≥ 65025, giving (65025 + 255) >> 8 = 255.
                        // Otherwise nri·sa is divided by 255 − (sr << 8) / sa and the weighted sum
                        // is added: sr 128, nri 100 gives 58140 < 65025, divisor 255 − 128 = 127,
                        // 25500 / 127 = 200, plus (0 + 255) >> 8 = 0, so 200.
                        rr = (byte)((((rarG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / sa)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        // Green and blue repeat the red computation with their own channel values;
                        // the three channels do not affect each other.
                        rg = (byte)((((ragG + rsgi) >= rab) ? ((rab + (sg * rs) + (ngi * rsa) + 255) >> 8) : rsgi / (255 - ((sg << 8) / sa)) + (((sg * rs) + (ngi * rsa) + 255) >> 8)));
                        rb = (byte)((((rabG + rsbi) >= rab) ? ((rab + (sb * rs) + (nbi * rsa) + 255) >> 8) : rsbi / (255 - ((sb << 8) / sa)) + (((sb * rs) + (nbi * rsa) + 255) >> 8)));
                        // Result alpha is sa + na − sa·na/255, rounded through + 255 >> 8: sa = na
                        // = 128 gives 256 − ((16384 + 255) >> 8) = 256 − 64 = 192. It comes after
                        // the channels because they still need the original na.
                        na = (byte)(sa + na - (((sa * na) + 255) >> 8));
                        // Repacks into the same ARGB bit layout the pixel was read from.
                        destination[destinationOffset + i] = ((na << 24) + (rr << 16) + (rg << 8) + rb);
                    }
                }
            }
        }

        /// <summary>
        /// Same blend as the array overload, but one packed ARGB color is the source for every
        /// pixel; only destination and mask advance with i.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            int i = 0;
            int index;
            byte sa;
            byte sr, sg, sb;
            byte na, rsa, rs;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                index = i * 1;
                if (mask[maskOffset + i] != 0)
                {
                    // The color is unpacked inside the loop because sa is overwritten by mask
                    // scaling; unpacking once outside would carry one pixel's scaled alpha into
                    // the next.
                    sa = (byte)((source >> 24) & 0xFF);
                    sr = (byte)((source >> 16) & 0xFF);
                    sg = (byte)((source >> 8) & 0xFF);
                    sb = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        sa = (byte)(((sa * mask[maskOffset + i]) + 255) >> 8);
                    }
                    if (sa != 0)
                    {
                        na = (byte)((destination[destinationOffset + index] >> 24) & 0xFF);
                        nri = (byte)((destination[destinationOffset + index] >> 16) & 0xFF);
                        ngi = (byte)((destination[destinationOffset + index] >> 8) & 0xFF);
                        nbi = (byte)((destination[destinationOffset + index]) & 0xFF);
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        int rsri = nri * sa;
                        int rsgi = ngi * sa;
                        int rsbi = nbi * sa;
                        int rarG = sr * na;
                        int ragG = sg * na;
                        int rabG = sb * na;
                        int rab = sa * na;
                        rr = (byte)((((rarG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / sa)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        rg = (byte)((((ragG + rsgi) >= rab) ? ((rab + (sg * rs) + (ngi * rsa) + 255) >> 8) : rsgi / (255 - ((sg << 8) / sa)) + (((sg * rs) + (ngi * rsa) + 255) >> 8)));
                        rb = (byte)((((rabG + rsbi) >= rab) ? ((rab + (sb * rs) + (nbi * rsa) + 255) >> 8) : rsbi / (255 - ((sb << 8) / sa)) + (((sb * rs) + (nbi * rsa) + 255) >> 8)));
                        na = (byte)(sa + na - (((sa * na) + 255) >> 8));
                        destination[destinationOffset + i] = ((na << 24) + (rr << 16) + (rg << 8) + rb);
                    }
                }
            }
        }

        /// <summary>
        /// Each pixel occupies four consecutive bytes in red, green, blue, alpha order in both
        /// source and destination, while mask holds one byte per pixel, so mask is indexed by i and
        /// the buffers by i * 4.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            int i = 0;
            int index;
            byte sa;
            byte sr, sg, sb;
            byte na, rsa, rs;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                index = i * 4;
                if (mask[maskOffset + i] != 0)
                {
                    sr = source[sourceOffset + index];
                    sg = source[sourceOffset + index + 1];
                    sb = source[sourceOffset + index + 2];
                    // Alpha is the fourth byte here, unlike the packed integers where it is the
                    // top byte.
                    sa = source[sourceOffset + index + 3];
                    if (mask[maskOffset + i] < 255)
                    {
                        sa = (byte)((sa * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (sa != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        na = destination[destinationOffset + index + 3];
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        int rsri = nri * sa;
                        int rsgi = ngi * sa;
                        int rsbi = nbi * sa;
                        int rarG = sr * na;
                        int ragG = sg * na;
                        int rabG = sb * na;
                        int rab = sa * na;
                        rr = (byte)((((rarG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / sa)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        rg = (byte)((((ragG + rsgi) >= rab) ? ((rab + (sg * rs) + (ngi * rsa) + 255) >> 8) : rsgi / (255 - ((sg << 8) / sa)) + (((sg * rs) + (ngi * rsa) + 255) >> 8)));
                        rb = (byte)((((rabG + rsbi) >= rab) ? ((rab + (sb * rs) + (nbi * rsa) + 255) >> 8) : rsbi / (255 - ((sb << 8) / sa)) + (((sb * rs) + (nbi * rsa) + 255) >> 8)));
                        na = (byte)(sa + na - (((sa * na) + 255) >> 8));
                        // Writes mirror the read order, so the buffer stays in red, green, blue,
                        // alpha order.
                        destination[destinationOffset + index] = rr;
                        destination[destinationOffset + index + 1] = rg;
                        destination[destinationOffset + index + 2] = rb;
                        destination[destinationOffset + index + 3] = na;
                    }
                }
            }
        }

        /// <summary>
        /// Packed ARGB color blended into an RGBA byte buffer: unpacking follows the integer bit
        /// layout while reads and writes follow the byte order.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            int i = 0;
            int index;
            byte sa;
            byte sr, sg, sb;
            byte na, rsa, rs;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                index = i * 4;
                if (mask[maskOffset + i] != 0)
                {
                    // Re-read for every pixel, as in the integer form, because mask scaling
                    // overwrites sa.
                    sa = (byte)((source >> 24) & 0xFF);
                    sr = (byte)((source >> 16) & 0xFF);
                    sg = (byte)((source >> 8) & 0xFF);
                    sb = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        sa = (byte)((sa * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (sa != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        na = destination[destinationOffset + index + 3];
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        int rsri = nri * sa;
                        int rsgi = ngi * sa;
                        int rsbi = nbi * sa;
                        int rarG = sr * na;
                        int ragG = sg * na;
                        int rabG = sb * na;
                        int rab = sa * na;
                        rr = (byte)((((rarG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / sa)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        rg = (byte)((((ragG + rsgi) >= rab) ? ((rab + (sg * rs) + (ngi * rsa) + 255) >> 8) : rsgi / (255 - ((sg << 8) / sa)) + (((sg * rs) + (ngi * rsa) + 255) >> 8)));
                        rb = (byte)((((rabG + rsbi) >= rab) ? ((rab + (sb * rs) + (nbi * rsa) + 255) >> 8) : rsbi / (255 - ((sb << 8) / sa)) + (((sb * rs) + (nbi * rsa) + 255) >> 8)));
                        na = (byte)(sa + na - (((sa * na) + 255) >> 8));
                        destination[destinationOffset + index] = rr;
                        destination[destinationOffset + index + 1] = rg;
                        destination[destinationOffset + index + 2] = rb;
                        destination[destinationOffset + index + 3] = na;
                    }
                }
            }
        }

        /// <summary>
        /// Destination has three bytes per pixel and no alpha, while the source keeps four bytes
        /// per pixel (offset i &lt;&lt; 2) including alpha. The destination is treated as opaque:
        /// sa is fixed at 255 and fills the slot that destination alpha fills in the four-channel
        /// formula.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte sa = 0xFF;
            int i = 0;
            int index;
            byte sr, sg, sb;
            byte rsa, rs;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                index = i * 3;
                if (mask[maskOffset + i] != 0)
                {
                    sr = source[sourceOffset + (i << 2)];
                    sg = source[sourceOffset + (i << 2) + 1];
                    sb = source[sourceOffset + (i << 2) + 2];
                    // destinationAlpha holds the source pixel's alpha, here scaled by the mask; it
                    // plays the role sa plays in the four-channel overloads.
                    byte destinationAlpha = source[sourceOffset + (i << 2) + 3];
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        // With sa at 255, rs is 0, so the sr·rs terms vanish and the source color
                        // acts only through the branch test and the divisor.
                        rs = (byte)(255 - sa);
                        rsa = (byte)(255 - destinationAlpha);
                        int rsri = nri * destinationAlpha;
                        int rsgi = ngi * destinationAlpha;
                        int rsbi = nbi * destinationAlpha;
                        int rarG = sr * sa;
                        int ragG = sg * sa;
                        int rabG = sb * sa;
                        int rab = destinationAlpha * sa;
                        rr = (byte)((((rarG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / destinationAlpha)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        rg = (byte)((((ragG + rsgi) >= rab) ? ((rab + (sg * rs) + (ngi * rsa) + 255) >> 8) : rsgi / (255 - ((sg << 8) / destinationAlpha)) + (((sg * rs) + (ngi * rsa) + 255) >> 8)));
                        rb = (byte)((((rabG + rsbi) >= rab) ? ((rab + (sb * rs) + (nbi * rsa) + 255) >> 8) : rsbi / (255 - ((sb << 8) / destinationAlpha)) + (((sb * rs) + (nbi * rsa) + 255) >> 8)));
                        // No alpha is written because the destination has none; only the three
                        // color bytes change.
                        destination[destinationOffset + index] = rr;
                        destination[destinationOffset + index + 1] = rg;
                        destination[destinationOffset + index + 2] = rb;
                    }
                }
            }
        }

        /// <summary>
        /// Three-byte destination with one packed ARGB color as the source for every pixel.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte sa = 0xFF;
            int i = 0;
            int index;
            byte sr, sg, sb;
            byte rsa, rs;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                index = i * 3;
                if (mask[maskOffset + i] != 0)
                {
                    // The top byte is the source alpha; it is re-read each pixel because mask
                    // scaling overwrites it.
                    byte destinationAlpha = (byte)((source >> 24) & 0xFF);
                    sr = (byte)((source >> 16) & 0xFF);
                    sg = (byte)((source >> 8) & 0xFF);
                    sb = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        rs = (byte)(255 - sa);
                        rsa = (byte)(255 - destinationAlpha);
                        int rsri = nri * destinationAlpha;
                        int rsgi = ngi * destinationAlpha;
                        int rsbi = nbi * destinationAlpha;
                        int rarG = sr * sa;
                        int ragG = sg * sa;
                        int rabG = sb * sa;
                        int rab = destinationAlpha * sa;
                        rr = (byte)((((rarG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / destinationAlpha)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        rg = (byte)((((ragG + rsgi) >= rab) ? ((rab + (sg * rs) + (ngi * rsa) + 255) >> 8) : rsgi / (255 - ((sg << 8) / destinationAlpha)) + (((sg * rs) + (ngi * rsa) + 255) >> 8)));
                        rb = (byte)((((rabG + rsbi) >= rab) ? ((rab + (sb * rs) + (nbi * rsa) + 255) >> 8) : rsbi / (255 - ((sb << 8) / destinationAlpha)) + (((sb * rs) + (nbi * rsa) + 255) >> 8)));
                        destination[destinationOffset + index] = rr;
                        destination[destinationOffset + index + 1] = rg;
                        destination[destinationOffset + index + 2] = rb;
                    }
                }
            }
        }

        /// <summary>
        /// Source holds two bytes per pixel, gray value then alpha (offset i &lt;&lt; 1);
        /// destination holds one gray byte per pixel with no alpha. As in the three-channel form,
        /// the fixed sa treats the destination as opaque.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte sa = 0xFF;
            int i = 0;
            byte sr;
            byte destinationAlpha;
            byte rsa, rs;
            byte nri, rr;
            for (; i < count; ++i)
            {
                if (mask[maskOffset + i] != 0)
                {
                    sr = source[sourceOffset + (i << 1)];
                    destinationAlpha = source[sourceOffset + (i << 1) + 1];
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + i];
                        rs = (byte)(255 - sa);
                        rsa = (byte)(255 - destinationAlpha);
                        int rsri = nri * destinationAlpha;
                        int rararG = sr * sa;
                        int rab = destinationAlpha * sa;
                        // Single-channel form of the same two-branch formula: full alpha, sr 200
                        // and nri 100 give 51000 + 25500 ≥ 65025, taking the saturating branch to
                        // 255.
                        rr = (byte)((((rararG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / destinationAlpha)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        destination[destinationOffset + i] = rr;
                    }
                }
            }
        }

        /// <summary>
        /// Gray blend with one packed source: bits 8–15 hold alpha and bits 0–7 the gray value;
        /// higher bits are not read.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte sa = 0xFF;
            int i = 0;
            byte sr;
            byte destinationAlpha;
            byte rsa, rs;
            byte nri, rr;
            for (; i < count; ++i)
            {
                if (mask[maskOffset + i] != 0)
                {
                    // Re-read each pixel because the mask scaling below overwrites this value.
                    destinationAlpha = (byte)((source >> 8) & 0xFF);
                    sr = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + i];
                        rs = (byte)(255 - sa);
                        rsa = (byte)(255 - destinationAlpha);
                        int rsri = nri * destinationAlpha;
                        int rararG = sr * sa;
                        int rab = destinationAlpha * sa;
                        rr = (byte)((((rararG + rsri) >= rab) ? ((rab + (sr * rs) + (nri * rsa) + 255) >> 8) : rsri / (255 - ((sr << 8) / destinationAlpha)) + (((sr * rs) + (nri * rsa) + 255) >> 8)));
                        destination[destinationOffset + i] = rr;
                    }
                }
            }
        }

        #endregion
    }
}
