using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Blends pixels using the lighten blend mode.
    /// </summary>
    internal unsafe class LightenBlender : Blender
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LightenBlender"/> class.
        /// </summary>
        public LightenBlender()
        { }

        /// <summary>
        /// Overridden. Blends packed ARGB source pixels into packed ARGB destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source pixels.</param>
        /// <param name="sourceOffset">Starting element in the source.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            // Pins the destination, source and mask arrays so raw pointers can walk them. Offsets
            // are not range-checked, so the caller must keep destinationOffset, sourceOffset and
            // maskOffset plus count inside each array.
            fixed (int* pa = destination)
            fixed (int* pv = source)
            fixed (byte* pd = mask)
            {
                byte ba, br, bg, bb, na, ng, nb, cr, cg, cb, mr, mg, mb, mi;
                int* psa = pa + destinationOffset;
                int* pvs = pv + sourceOffset;
                byte* pds = pd + maskOffset;

                for (int i = 0; i < count; i++)
                {
                    // A zero mask value leaves the destination pixel exactly as it was, with no
                    // arithmetic done.
                    if (pds[i] != 0)
                    {
                        // Source alpha is the top byte of the packed value, then red, green and
                        // blue in falling byte order.
                        mi = (byte)((pvs[i] >> 24) & 0xFF);
                        cr = (byte)((pvs[i] >> 16) & 0xFF);
                        cg = (byte)((pvs[i] >> 8) & 0xFF);
                        cb = (byte)(pvs[i] & 0xFF);

                        // A mask of 255 keeps the source alpha unchanged; anything lower scales
                        // it. Example: alpha 200 with mask 128 gives (200*128+255)>>8 = 100.
                        if (pds[i] < byte.MaxValue)
                            mi = (byte)((mi * pds[i] + 255) >> 8);

                        // When the masked alpha rounds to zero the pixel is skipped, so a faint
                        // mask never changes the destination.
                        if (mi != 0)
                        {
                            // Premultiplies the source channels by the masked alpha. Example: red
                            // 200 at alpha 128 gives (200*128+255)>>8 = 100.
                            mr = (byte)((cr * mi + 255) >> 8);
                            mg = (byte)((cg * mi + 255) >> 8);
                            mb = (byte)((cb * mi + 255) >> 8);

                            ba = (byte)((psa[i] >> 24) & 0xFF);
                            br = (byte)((psa[i] >> 16) & 0xFF);
                            bg = (byte)((psa[i] >> 8) & 0xFF);
                            bb = (byte)(psa[i] & 0xFF);

                            // Premultiplies the destination channels by the destination alpha, so
                            // both sides of the blend use the same scale.
                            na = (byte)((br * ba + 255) >> 8);
                            ng = (byte)((bg * ba + 255) >> 8);
                            nb = (byte)((bb * ba + 255) >> 8);

                            // sa is the transparent share of the destination and sr the
                            // transparent share of the source, each on a 0 to 255 scale.
                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            // Lighten keeps the larger of the two weighted colors, then adds the
                            // part of each side that the other does not cover. The sum can reach
                            // about 255*255*2, which fits in an int, and is shifted back to 0 to
                            // 255.
                            br = (byte)(((Math.Max(mr * ba, na * mi) + mr * sa) + na * sr + 255) >> 8);
                            bg = (byte)(((Math.Max(mg * ba, ng * mi) + mg * sa) + ng * sr + 255) >> 8);
                            bb = (byte)(((Math.Max(mb * ba, nb * mi) + mb * sa) + nb * sr + 255) >> 8);
                            // Result alpha is the union of the two alphas, a + b - a*b. Example:
                            // 128 and 128 give 256 - 64 = 192.
                            ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            // Repacks the pixel as alpha, red, green, blue from high byte to low,
                            // the same layout the reads expect.
                            psa[i] = ((ba << 24) + (br << 16) + (bg << 8) + (bb));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends a packed ARGB color into packed ARGB destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source color.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int source,
            byte[] mask, int maskOffset)
        {
            // The color channels of the single source color are extracted once before the loop
            // because they are the same for every pixel.
            byte ba, br, bg, bb, na, nr, ng, nb, mr, mg, mb, mi;
            byte nr1 = (byte)((source >> 16) & 0xFF);
            byte ng1 = (byte)((source >> 8) & 0xFF);
            byte nb1 = (byte)(source & 0xFF);

            fixed (int* pa = destination)
            fixed (byte* pv = mask)
            {
                // Here psa walks the mask and pvs walks the destination, the reverse of the
                // pixel-source overload.
                byte* psa = pv + maskOffset;
                int* pvs = pa + destinationOffset;
                for (int i = 0; i < count; i++)
                {
                    if (psa[i] != 0)
                    {
                        // Alpha is re-read from the color on every pixel because the mask step
                        // below overwrites mi.
                        mi = (byte)((source >> 24) & 0xFF);
                        if (psa[i] < byte.MaxValue)
                            mi = (byte)((mi * psa[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mr = (byte)((nr1 * mi + 255) >> 8);
                            mg = (byte)((ng1 * mi + 255) >> 8);
                            mb = (byte)((nb1 * mi + 255) >> 8);

                            ba = (byte)(pvs[i] >> 24 & 0xFF);
                            br = (byte)(pvs[i] >> 16 & 0xFF);
                            bg = (byte)(pvs[i] >> 8 & 0xFF);
                            bb = (byte)(pvs[i] & 0xFF);

                            na = (byte)((br * ba + 255) >> 8);
                            ng = (byte)((bg * ba + 255) >> 8);
                            nb = (byte)((bb * ba + 255) >> 8);

                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            // The lighten formula is the same as in the pixel-source overload,
                            // applied to the fixed color.
                            br = (byte)(((Math.Max(mr * ba, na * mi) + mr * sa) + na * sr + 255) >> 8);
                            bg = (byte)(((Math.Max(mg * ba, ng * mi) + mg * sa) + ng * sr + 255) >> 8);
                            bb = (byte)(((Math.Max(mb * ba, nb * mi) + mb * sa) + nb * sr + 255) >> 8);
                            ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            pvs[i] = ((ba << 24) + (br << 16) + (bg << 8) + (bb));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends four byte per pixel source pixels into four byte per pixel destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source pixels.</param>
        /// <param name="sourceOffset">Starting element in the source.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            // In four-byte buffers the channel order is red, green, blue, alpha, which differs
            // from the packed integer layout.
            byte ba, br, bg, bb, na, ng, nb, cr, cg, cb, mr, mg, mb, mi;

            fixed (byte* pa = destination)
            fixed (byte* pv = source)
            fixed (byte* pd = mask)
            {
                byte* psa = pa + destinationOffset;
                byte* pvs = pv + sourceOffset;
                byte* pds = pd + maskOffset;
                for (int i = 0; i < count; i++)
                {
                    if (pds[i] != 0)
                    {
                        // The source stride is 4 bytes per pixel while the mask stride is 1, so
                        // the same index i addresses both.
                        cr = pvs[4 * i];
                        cg = pvs[4 * i + 1];
                        cb = pvs[4 * i + 2];
                        mi = pvs[4 * i + 3];

                        if (pds[i] < byte.MaxValue)
                            mi = (byte)((mi * pds[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mr = (byte)((cr * mi + 255) >> 8);
                            mg = (byte)((cg * mi + 255) >> 8);
                            mb = (byte)((cb * mi + 255) >> 8);

                            br = psa[4 * i];
                            bg = psa[4 * i + 1];
                            bb = psa[4 * i + 2];
                            ba = psa[4 * i + 3];

                            na = (byte)((br * ba + 255) >> 8);
                            ng = (byte)((bg * ba + 255) >> 8);
                            nb = (byte)((bb * ba + 255) >> 8);

                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            br = (byte)(((Math.Max(mr * ba, na * mi) + mr * sa) + na * sr + 255) >> 8);
                            bg = (byte)(((Math.Max(mg * ba, ng * mi) + mg * sa) + ng * sr + 255) >> 8);
                            bb = (byte)(((Math.Max(mb * ba, nb * mi) + mb * sa) + nb * sr + 255) >> 8);
                            ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            // All four bytes are written back in place, so the destination keeps
                            // its red, green, blue, alpha order.
                            psa[4 * i] = br;
                            psa[4 * i + 1] = bg;
                            psa[4 * i + 2] = bb;
                            psa[4 * i + 3] = ba;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends a packed ARGB color into four byte per pixel destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source color.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, int source,
            byte[] mask, int maskOffset)
        {
            // The color channels are read once from the packed integer, and the results are
            // written in byte order red, green, blue, alpha.
            byte ba, br, bg, bb, na, nr, ng, nb, mr, mg, mb, mi;
            byte nr1 = (byte)((source >> 16) & 0xFF);
            byte ng1 = (byte)((source >> 8) & 0xFF);
            byte nb1 = (byte)(source & 0xFF);

            fixed (byte* pa = destination)
            fixed (byte* pv = mask)
            {
                byte* psa = pv + maskOffset;
                byte* pvs = pa + destinationOffset;
                for (int i = 0; i < count; i++)
                {
                    if (psa[i] != 0)
                    {
                        mi = (byte)((source >> 24) & 0xFF);
                        if (psa[i] < byte.MaxValue)
                            mi = (byte)((mi * psa[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mr = (byte)((nr1 * mi + 255) >> 8);
                            mg = (byte)((ng1 * mi + 255) >> 8);
                            mb = (byte)((nb1 * mi + 255) >> 8);

                            // The destination is indexed at 4*i, so destinationOffset is a byte
                            // offset, not a pixel offset.
                            br = pvs[4 * i];
                            bg = pvs[4 * i + 1];
                            bb = pvs[4 * i + 2];
                            ba = pvs[4 * i + 3];

                            na = (byte)((br * ba + 255) >> 8);
                            ng = (byte)((bg * ba + 255) >> 8);
                            nb = (byte)((bb * ba + 255) >> 8);

                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            br = (byte)(((Math.Max(mr * ba, na * mi) + mr * sa) + na * sr + 255) >> 8);
                            bg = (byte)(((Math.Max(mg * ba, ng * mi) + mg * sa) + ng * sr + 255) >> 8);
                            bb = (byte)(((Math.Max(mb * ba, nb * mi) + mb * sa) + nb * sr + 255) >> 8);
                            ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            pvs[4 * i] = br;
                            pvs[4 * i + 1] = bg;
                            pvs[4 * i + 2] = bb;
                            pvs[4 * i + 3] = ba;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends four byte per pixel source pixels into opaque three byte per pixel destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source pixels.</param>
        /// <param name="sourceOffset">Starting element in the source.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            // The destination has no alpha channel and is treated as fully opaque, so its colors
            // need no premultiply and no alpha is written.
            const byte ba = 255; //Total alpha
            byte br, bg, bb, nr, ng, nb, ma, mr, mg, mb, mi;

            fixed (byte* pa = destination)
            fixed (byte* pv = source)
            fixed (byte* pd = mask)
            {
                byte* psa = pa + destinationOffset;
                byte* pvs = pv + sourceOffset;
                byte* pds = pd + maskOffset;

                for (int i = 0; i < count; i++)
                {
                    if (pds[i] != 0)
                    {
                        nr = pvs[4 * i];
                        ng = pvs[4 * i + 1];
                        nb = pvs[4 * i + 2];
                        mi = pvs[4 * i + 3];

                        if (pds[i] < byte.MaxValue)
                            mi = (byte)((mi * pds[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            // ma, mr and mg hold premultiplied red, green and blue here, despite
                            // their names.
                            ma = (byte)((nr * mi + 255) >> 8);
                            mr = (byte)((ng * mi + 255) >> 8);
                            mg = (byte)((nb * mi + 255) >> 8);

                            br = psa[3 * i];
                            bg = psa[3 * i + 1];
                            bb = psa[3 * i + 2];

                            nr = br;
                            ng = bg;
                            nb = bb;

                            // With a fixed destination alpha of 255, sa is always zero, so the
                            // source-only term drops out.
                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            // Lighten against an opaque destination is the larger of the weighted
                            // colors plus the destination seen through the uncovered part of the
                            // source.
                            br = (byte)(((Math.Max(ma * ba, nr * mi) + ma * sa) + nr * sr + 255) >> 8);
                            bg = (byte)(((Math.Max(mr * ba, ng * mi) + mr * sa) + ng * sr + 255) >> 8);
                            bb = (byte)(((Math.Max(mg * ba, nb * mi) + mg * sa) + nb * sr + 255) >> 8);
                            // Three-byte destination: stride 3, only color bytes are stored.
                            psa[3 * i] = br;
                            psa[3 * i + 1] = bg;
                            psa[3 * i + 2] = bb;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends a packed ARGB color into opaque three byte per pixel destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source color.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int source,
            byte[] mask, int maskOffset)
        {
            // The destination is opaque three-byte, so the alpha is fixed at 255 and no alpha byte
            // is stored.
            const byte ba = 255; //Total alpha
            byte br, bg, bb, nr, ng, nb, mr, mg, mb, mi;
            byte nr1 = (byte)((source >> 16) & 0xFF);
            byte ng1 = (byte)((source >> 8) & 0xFF);
            byte nb1 = (byte)(source & 0xFF);

            fixed (byte* pa = destination)
            fixed (byte* pv = mask)
            {
                byte* psa = pv + maskOffset;
                byte* pvs = pa + destinationOffset;
                for (int i = 0; i < count; i++)
                {
                    if (psa[i] != 0)
                    {
                        mi = (byte)((source >> 24) & 0xFF);
                        if (psa[i] < byte.MaxValue)
                            mi = (byte)((mi * psa[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mr = (byte)((nr1 * mi + 255) >> 8);
                            mg = (byte)((ng1 * mi + 255) >> 8);
                            mb = (byte)((nb1 * mi + 255) >> 8);

                            // Opaque destination colors are already at full weight, so they are
                            // copied without a premultiply.
                            br = pvs[3 * i];
                            bg = pvs[3 * i + 1];
                            bb = pvs[3 * i + 2];

                            nr = br;
                            ng = bg;
                            nb = bb;

                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            br = (byte)(((Math.Max(mr * ba, nr * mi) + mr * sa) + nr * sr + 255) >> 8);
                            bg = (byte)(((Math.Max(mg * ba, ng * mi) + mg * sa) + ng * sr + 255) >> 8);
                            bb = (byte)(((Math.Max(mb * ba, nb * mi) + mb * sa) + nb * sr + 255) >> 8);
                            pvs[3 * i] = br;
                            pvs[3 * i + 1] = bg;
                            pvs[3 * i + 2] = bb;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends gray and alpha source pixels into opaque gray destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source pixels.</param>
        /// <param name="sourceOffset">Starting element in the source.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            // The destination is opaque gray, one byte per pixel, with alpha fixed at 255.
            const byte ba = 255; //Total alpha
            byte na, mr, mg, mi;

            fixed (byte* pa = destination)
            fixed (byte* pv = source)
            fixed (byte* pd = mask)
            {
                byte* psa = pa + destinationOffset;
                byte* pvs = pv + sourceOffset;
                byte* pds = pd + maskOffset;
                for (int i = 0; i < count; i++)
                {
                    if (pds[i] != 0)
                    {
                        // The source is two bytes per pixel, gray then alpha.
                        mr = pvs[2 * i];
                        mi = pvs[2 * i + 1];
                        if (pds[i] < byte.MaxValue)
                            mi = (byte)((mi * pds[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mg = (byte)((mr * mi + 255) >> 8);

                            na = psa[i];
                            // Multiplying by 255 and shifting rescales the gray value. Example:
                            // 100 gives (25500+255)>>8 = 100.
                            mr = (byte)((na * ba + 255) >> 8);

                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            // Lighten in one gray channel: the larger weighted value plus the
                            // destination through the uncovered part of the source.
                            na = (byte)(((Math.Max(mg * ba, mr * mi) + mg * sa) + mr * sr + 255) >> 8);
                            psa[i] = na;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends a gray and alpha color into opaque gray destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source color.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, int source,
            byte[] mask, int maskOffset)
        {
            // The gray color packs gray in the low byte and alpha in the next byte up.
            const byte ba = 255; //Total alpha
            byte na, mr, mg, mi;
            byte ng1 = (byte)((source) & 0xFF);

            fixed (byte* pa = destination)
            fixed (byte* pv = mask)
            {
                byte* psa = pv + maskOffset;
                byte* pvs = pa + destinationOffset;
                for (int i = 0; i < count; i++)
                {
                    if (psa[i] != 0)
                    {
                        mi = (byte)((source >> 8) & 0xFF);
                        if (psa[i] < byte.MaxValue)
                            mi = (byte)((mi * psa[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mg = (byte)((ng1 * mi + 255) >> 8);

                            na = pvs[i];
                            mr = (byte)((na * ba + 255) >> 8);

                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            na = (byte)(((Math.Max(mg * ba, mr * mi) + mg * sa) + mr * sr + 255) >> 8);
                            pvs[i] = na;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends gray and alpha source pixels into gray and alpha destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source pixels.</param>
        /// <param name="sourceOffset">Starting element in the source.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, byte[] source,
            int sourceOffset, byte[] mask, int maskOffset)
        {
            // The destination is two bytes per pixel, gray then alpha, and both are updated.
            byte ba, na, mr, mg, mi;

            fixed (byte* pa = destination)
            fixed (byte* pv = source)
            fixed (byte* pd = mask)
            {
                byte* psa = pa + destinationOffset;
                byte* pvs = pv + sourceOffset;
                byte* pds = pd + maskOffset;
                for (int i = 0; i < count; i++)
                {
                    if (pds[i] != 0)
                    {
                        mr = pvs[2 * i];
                        mi = pvs[2 * i + 1];
                        if (pds[i] < byte.MaxValue)
                            mi = (byte)((mi * pds[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mg = (byte)((mr * mi + 255) >> 8);

                            na = psa[2 * i];
                            ba = psa[2 * i + 1];
                            // Premultiplies the destination gray by its own alpha before blending.
                            mr = (byte)((na * ba + 255) >> 8);
                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            na = (byte)(((Math.Max(mg * ba, mr * mi) + mg * sa) + mr * sr + 255) >> 8);
                            // Alpha is the union of the two alphas. Its new value replaces the old
                            // one only after the gray result has used the old alpha.
                            ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            psa[2 * i] = na;
                            psa[2 * i + 1] = ba;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overridden. Blends a gray and alpha color into gray and alpha destination pixels through an opacity mask.
        /// </summary>
        /// <param name="destination">Destination pixels.</param>
        /// <param name="destinationOffset">Starting element in the destination.</param>
        /// <param name="count">Number of pixels to blend.</param>
        /// <param name="source">Source color.</param>
        /// <param name="mask">Opacity mask.</param>
        /// <param name="maskOffset">Starting element in the opacity mask.</param>
        internal override void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, int source,
            byte[] mask, int maskOffset)
        {
            byte ba, na, mr, mg, mi;
            // The gray value is the low byte of source; the alpha is read from the next byte
            // inside the loop.
            byte ng1 = (byte)((source) & 0xFF);

            fixed (byte* pa = destination)
            fixed (byte* pv = mask)
            {
                byte* psa = pv + maskOffset;
                byte* pvs = pa + destinationOffset;
                for (int i = 0; i < count; i++)
                {
                    if (psa[i] != 0)
                    {
                        mi = (byte)((source >> 8) & 0xFF);
                        if (psa[i] < byte.MaxValue)
                            mi = (byte)((mi * psa[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mg = (byte)((ng1 * mi + 255) >> 8);

                            // Gray is at 2*i and alpha at 2*i+1 in the destination.
                            na = pvs[2 * i];
                            ba = pvs[2 * i + 1];
                            mr = (byte)((na * ba + 255) >> 8);
                            byte sa = (byte)(255 - ba);
                            byte sr = (byte)(255 - mi);

                            na = (byte)(((Math.Max(mg * ba, mr * mi) + mg * sa) + mr * sr + 255) >> 8);
                            ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            pvs[2 * i] = na;
                            pvs[2 * i + 1] = ba;
                        }
                    }
                }
            }
        }
    }
}
