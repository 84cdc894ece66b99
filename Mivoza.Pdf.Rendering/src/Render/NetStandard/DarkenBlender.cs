using System;
using System.Linq;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Darken blend. Unlike the burn class, partial coverage here also scales the source colour
    /// channels, the grey overloads included.
    /// </summary>
    internal class DarkenBlender : Blender
    {
        #region Constructors

        /// <summary>
        /// Holds no fields, so every blend method works only on its arguments and one instance
        /// gives the same result in any call order.
        /// </summary>
        public DarkenBlender() { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Packed 32-bit ARGB source row onto a packed destination row.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count,
            int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            int i = 0;
            int index;
            byte sa;
            byte sr, sg, sb;
            byte na, rsa, rs;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            // Walks count pixels, so a count of zero or less writes nothing. The mask is read at
            // maskOffset + i and needs count bytes from there, one per pixel.
            for (; i < count; ++i)
            {
                // One int holds a whole pixel, so the pixel number is also the array step.
                index = i * 1;
                // A mask byte of zero leaves the destination pixel as it was, without reading the
                // source.
                if (mask[maskOffset + i] != 0)
                {
                    // Alpha sits in bits 24 to 31, red in 16 to 23, green in 8 to 15 and blue in
                    // the low byte.
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xFF);
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xFF);
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xFF);
                    sb = (byte)((source[sourceOffset + index]) & 0xFF);
                    // Colour channels are scaled along with alpha. This keeps them proportional to
                    // the reduced coverage before the min against the destination.
                    if (mask[maskOffset + i] < 255)
                    {
                        // (x * m + 255) >> 8 approximates x * m / 255 and keeps zero at zero. For
                        // example, sa = 255 with a mask of 128 gives (32640 + 255) >> 8 = 128.
                        sa = (byte)(((sa * mask[maskOffset + i]) + 255) >> 8);
                        sr = (byte)(((sr * mask[maskOffset + i]) + 255) >> 8);
                        sg = (byte)(((sg * mask[maskOffset + i]) + 255) >> 8);
                        sb = (byte)(((sb * mask[maskOffset + i]) + 255) >> 8);
                    }
                    // After scaling, sa is zero only when the source alpha was already zero,
                    // because a non-zero product plus 255 reaches at least 256.
                    if (sa != 0)
                    {
                        na = (byte)((destination[destinationOffset + index] >> 24) & 0xFF);
                        nri = (byte)((destination[destinationOffset + index] >> 16) & 0xFF);
                        ngi = (byte)((destination[destinationOffset + index] >> 8) & 0xFF);
                        nbi = (byte)((destination[destinationOffset + index]) & 0xFF);
                        // rs weights the source colour by the part the destination does not cover,
                        // and rsa weights the destination colour by the part the source does not
                        // cover.
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        // Darken takes the smaller of the two cross-weighted channels and adds the
                        // uncovered parts. The >> 8 binds after the addition, so the whole sum is
                        // divided. For example, with both alphas at 255 the uncovered terms are 0,
                        // and min(100*255, 200*255) >> 8 gives 99.
                        rr = (byte)((Math.Min(sr * na, nri * sa) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        rg = (byte)((Math.Min(sg * na, ngi * sa) + ((sg * rs) + (ngi * rsa) + 255) >> 8));
                        rb = (byte)((Math.Min(sb * na, nbi * sa) + ((sb * rs) + (nbi * rsa) + 255) >> 8));
                        // Source-over alpha, sa + na - sa * na / 255. For example, sa = 128 gives
                        // 128 over na = 0, and gives 128 + 255 - 128 = 255 over na = 255.
                        na = (byte)(sa + na - (((sa * na) + 255) >> 8));
                        // Packs the result in the same ARGB layout it was read from. For na of 128
                        // or more, na << 24 makes the int negative, and the & 0xFF masks on
                        // unpacking strip that sign again.
                        destination[destinationOffset + index] = ((na << 24) + (rr << 16) + (rg << 8) + rb);
                    }
                }
            }
        }

        /// <summary>
        /// Single packed ARGB colour; it is rescaled from the original for each pixel.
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
                    // The colour is unpacked inside the loop because the mask scaling below
                    // overwrites these locals, and the next pixel needs the unscaled values.
                    sa = (byte)((source >> 24) & 0xFF);
                    sr = (byte)((source >> 16) & 0xFF);
                    sg = (byte)((source >> 8) & 0xFF);
                    sb = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        sa = (byte)(((sa * mask[maskOffset + i]) + 255) >> 8);
                        sr = (byte)(((sr * mask[maskOffset + i]) + 255) >> 8);
                        sg = (byte)(((sg * mask[maskOffset + i]) + 255) >> 8);
                        sb = (byte)(((sb * mask[maskOffset + i]) + 255) >> 8);
                    }
                    // This test fails for every pixel only when the colour's own alpha is zero, so
                    // a fully transparent colour leaves the whole row untouched.
                    if (sa != 0)
                    {
                        na = (byte)((destination[destinationOffset + index] >> 24) & 0xFF);
                        nri = (byte)((destination[destinationOffset + index] >> 16) & 0xFF);
                        ngi = (byte)((destination[destinationOffset + index] >> 8) & 0xFF);
                        nbi = (byte)((destination[destinationOffset + index]) & 0xFF);
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        // With sa = na = 255, sr = 60 and nri = 40, min(15300, 10200) + 255 =
                        // 10455, and >> 8 gives 40, which is the darker destination value.
                        rr = (byte)((Math.Min(sr * na, nri * sa) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        rg = (byte)((Math.Min(sg * na, ngi * sa) + ((sg * rs) + (ngi * rsa) + 255) >> 8));
                        rb = (byte)((Math.Min(sb * na, nbi * sa) + ((sb * rs) + (nbi * rsa) + 255) >> 8));
                        na = (byte)(sa + na - (((sa * na) + 255) >> 8));
                        destination[destinationOffset + index] = ((na << 24) + (rr << 16) + (rg << 8) + rb);
                    }
                }
            }
        }

        /// <summary>
        /// Four bytes per pixel in R, G, B, A order on both sides.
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
                // Four bytes per pixel, so index steps by 4 while the mask steps by 1. Source and
                // destination each need 4 * count bytes from their offsets.
                index = i * 4;
                if (mask[maskOffset + i] != 0)
                {
                    // Byte order here is R, G, B, A, unlike the alpha-in-top-byte order of the int
                    // overloads.
                    sr = source[sourceOffset + index];
                    sg = source[sourceOffset + index + 1];
                    sb = source[sourceOffset + index + 2];
                    sa = source[sourceOffset + index + 3];
                    if (mask[maskOffset + i] < 255)
                    {
                        sa = (byte)((sa * mask[maskOffset + i] + 255) >> 8);
                        sr = (byte)((sr * mask[maskOffset + i] + 255) >> 8);
                        sg = (byte)((sg * mask[maskOffset + i] + 255) >> 8);
                        sb = (byte)((sb * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (sa != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        na = destination[destinationOffset + index + 3];
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        // With sr = 200, sa = 255, nri = 100 and na = 128: min(25600, 25500) =
                        // 25500, plus 200 * 127 = 25400 for the uncovered part, plus 255, gives
                        // 51155 >> 8 = 199. The darker destination only wins as far as it has
                        // coverage.
                        rr = (byte)((Math.Min(sr * na, nri * sa) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        rg = (byte)((Math.Min(sg * na, ngi * sa) + ((sg * rs) + (ngi * rsa) + 255) >> 8));
                        rb = (byte)((Math.Min(sb * na, nbi * sa) + ((sb * rs) + (nbi * rsa) + 255) >> 8));
                        na = (byte)(sa + na - (((sa * na) + 255) >> 8));
                        // Written back in R, G, B, A order. The stored alpha is the composited
                        // value, not the source's.
                        destination[destinationOffset + index] = rr;
                        destination[destinationOffset + index + 1] = rg;
                        destination[destinationOffset + index + 2] = rb;
                        destination[destinationOffset + index + 3] = na;
                    }
                }
            }
        }

        /// <summary>
        /// Packed ARGB colour onto a destination of four bytes per pixel in R, G, B, A order.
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
                    // The packed ARGB colour is split here and later written to a byte row in R,
                    // G, B, A order, so this is the only place the two layouts meet.
                    sa = (byte)((source >> 24) & 0xFF);
                    sr = (byte)((source >> 16) & 0xFF);
                    sg = (byte)((source >> 8) & 0xFF);
                    sb = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        sa = (byte)((sa * mask[maskOffset + i] + 255) >> 8);
                        sr = (byte)((sr * mask[maskOffset + i] + 255) >> 8);
                        sg = (byte)((sg * mask[maskOffset + i] + 255) >> 8);
                        sb = (byte)((sb * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (sa != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        na = destination[destinationOffset + index + 3];
                        rs = (byte)(255 - na);
                        rsa = (byte)(255 - sa);
                        rr = (byte)((Math.Min(sr * na, nri * sa) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        rg = (byte)((Math.Min(sg * na, ngi * sa) + ((sg * rs) + (ngi * rsa) + 255) >> 8));
                        rb = (byte)((Math.Min(sb * na, nbi * sa) + ((sb * rs) + (nbi * rsa) + 255) >> 8));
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
        /// Opaque destination with three bytes per pixel: sa is 255, so rs is 0 and only the
        /// destination keeps its uncovered part. The source advances four bytes per pixel.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            // Fixed at 0xFF, this takes the place the four-channel code gives to the destination
            // alpha. The destination therefore counts as fully covered, and rs below is always 0.
            byte sa = 0xFF;
            int i = 0;
            int index;
            byte sr, sg, sb;
            byte rs, destinationAlpha;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                // The destination steps 3 bytes per pixel, while the source, read with i << 2,
                // steps 4. The source needs 4 * count bytes and the destination 3 * count.
                index = i * 3;
                if (mask[maskOffset + i] != 0)
                {
                    sr = source[sourceOffset + (i << 2)];
                    sg = source[sourceOffset + (i << 2) + 1];
                    sb = source[sourceOffset + (i << 2) + 2];
                    // The fourth source byte is the source alpha. It fills the role sa has in the
                    // four-channel overloads.
                    destinationAlpha = source[sourceOffset + (i << 2) + 3];
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                        sr = (byte)((sr * mask[maskOffset + i] + 255) >> 8);
                        sg = (byte)((sg * mask[maskOffset + i] + 255) >> 8);
                        sb = (byte)((sb * mask[maskOffset + i] + 255) >> 8);
                    }
                    // A zero source alpha leaves the three destination bytes unchanged.
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        rs = (byte)(255 - sa);
                        var rsa = (byte)(255 - destinationAlpha);
                        // Example: sr = 100 at alpha 255 under a mask of 128 scales to sr = 50 and
                        // destinationAlpha = 128. Against nri = 200, min(12750, 25600) + 200 * 127
                        // + 255 = 38405, and >> 8 gives 150.
                        rr = (byte)((Math.Min(sr * sa, nri * destinationAlpha) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        rg = (byte)((Math.Min(sg * sa, ngi * destinationAlpha) + ((sg * rs) + (ngi * rsa) + 255) >> 8));
                        rb = (byte)((Math.Min(sb * sa, nbi * destinationAlpha) + ((sb * rs) + (nbi * rsa) + 255) >> 8));
                        // Only three bytes are written, and no result alpha is computed or stored.
                        destination[destinationOffset + index] = rr;
                        destination[destinationOffset + index + 1] = rg;
                        destination[destinationOffset + index + 2] = rb;
                    }
                }
            }
        }

        /// <summary>
        /// Packed colour onto a three-byte opaque destination. destinationAlpha holds the source
        /// alpha after the mask.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte sa = 0xFF;
            int i = 0;
            int index;
            byte sr, sg, sb;
            byte rs, destinationAlpha;
            byte nri, rr;
            byte nbi, rb;
            byte ngi, rg;
            for (; i < count; ++i)
            {
                index = i * 3;
                if (mask[maskOffset + i] != 0)
                {
                    // Alpha comes from the top byte of the packed colour, and red, green and blue
                    // from the lower three.
                    destinationAlpha = (byte)((source >> 24) & 0xFF);
                    sr = (byte)((source >> 16) & 0xFF);
                    sg = (byte)((source >> 8) & 0xFF);
                    sb = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                        sr = (byte)((sr * mask[maskOffset + i] + 255) >> 8);
                        sg = (byte)((sg * mask[maskOffset + i] + 255) >> 8);
                        sb = (byte)((sb * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + index];
                        ngi = destination[destinationOffset + index + 1];
                        nbi = destination[destinationOffset + index + 2];
                        rs = (byte)(255 - sa);
                        var rsa = (byte)(255 - destinationAlpha);
                        // With an unmasked opaque colour, rsa is 0 and the result is min(sr, nri).
                        // For example, sr = 30 and nri = 90 give (7650 + 255) >> 8 = 30.
                        rr = (byte)((Math.Min(sr * sa, nri * destinationAlpha) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        rg = (byte)((Math.Min(sg * sa, ngi * destinationAlpha) + ((sg * rs) + (ngi * rsa) + 255) >> 8));
                        rb = (byte)((Math.Min(sb * sa, nbi * destinationAlpha) + ((sb * rs) + (nbi * rsa) + 255) >> 8));
                        destination[destinationOffset + index] = rr;
                        destination[destinationOffset + index + 1] = rg;
                        destination[destinationOffset + index + 2] = rb;
                    }
                }
            }
        }

        /// <summary>
        /// Grey with an alpha source onto a one-byte grey destination. Here both the alpha and
        /// the grey value are scaled by the mask.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            // Fixed at 0xFF, as in the three-channel overloads, because the one-byte grey
            // destination has no alpha and counts as fully covered.
            byte sa = 0xFF;
            int i = 0;
            byte sr;
            byte destinationAlpha;
            byte rs;
            byte nri, rr;
            for (; i < count; ++i)
            {
                if (mask[maskOffset + i] != 0)
                {
                    // The source has two bytes per pixel, grey then alpha, so i << 1 steps it by 2
                    // while the destination steps by 1.
                    sr = source[sourceOffset + (i << 1)];
                    destinationAlpha = source[sourceOffset + (i << 1) + 1];
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                        sr = (byte)((sr * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + i];
                        rs = (byte)(255 - sa);
                        var rsa = (byte)(255 - destinationAlpha);
                        // For grey 180 at alpha 64 over nri = 120: min(45900, 7680) = 7680, plus
                        // 120 * 191 = 22920, plus 255, gives 30855 >> 8 = 120. The lighter source
                        // leaves the destination as it was.
                        rr = (byte)((Math.Min(sr * sa, nri * destinationAlpha) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        // Only the grey byte is written, so the source alpha shapes the result but
                        // is not stored.
                        destination[destinationOffset + i] = rr;
                    }
                }
            }
        }

        /// <summary>
        /// A grey colour packed with grey in the low byte and alpha in the next byte. The upper
        /// bytes are ignored.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte sa = 0xFF;
            int i = 0;
            byte sr;
            byte destinationAlpha;
            byte rs;
            byte nri, rr;
            for (; i < count; ++i)
            {
                if (mask[maskOffset + i] != 0)
                {
                    // The alpha is read again for each pixel, so the mask scaling below always
                    // starts from the unscaled byte.
                    destinationAlpha = (byte)((source >> 8) & 0xFF);
                    sr = (byte)((source) & 0xFF);
                    if (mask[maskOffset + i] < 255)
                    {
                        destinationAlpha = (byte)((destinationAlpha * mask[maskOffset + i] + 255) >> 8);
                        sr = (byte)((sr * mask[maskOffset + i] + 255) >> 8);
                    }
                    // A zero alpha byte in the packed value skips every pixel of the row.
                    if (destinationAlpha != 0)
                    {
                        nri = destination[destinationOffset + i];
                        rs = (byte)(255 - sa);
                        var rsa = (byte)(255 - destinationAlpha);
                        // For grey 40 at alpha 255 with a full mask over nri = 200, min(10200,
                        // 51000) + 0 + 255 = 10455, and >> 8 gives 40.
                        rr = (byte)((Math.Min(sr * sa, nri * destinationAlpha) + ((sr * rs) + (nri * rsa) + 255) >> 8));
                        destination[destinationOffset + i] = rr;
                    }
                }
            }
        }

        #endregion
    }
}
