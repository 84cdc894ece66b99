namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Blends pixels using the multiply blend mode.
    /// </summary>
    internal unsafe class MultiplyBlender : Blender
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiplyBlender"/> class.
        /// </summary>
        public MultiplyBlender()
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
            // Pins the buffers for pointer access. The caller must keep every offset plus
            // count inside its array, because the indexing is not checked.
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
                    if (pds[i] != 0)
                    {
                        // Packed source layout is alpha, red, green, blue from high byte to low.
                        mi = (byte)((pvs[i] >> 24) & 0xFF);
                        cr = (byte)((pvs[i] >> 16) & 0xFF);
                        cg = (byte)((pvs[i] >> 8) & 0xFF);
                        cb = (byte)(pvs[i] & 0xFF);

                        // A full mask of 255 skips the scaling. Lower mask values scale alpha, for
                        // example 255 at mask 64 gives (16320+255)>>8 = 64.
                        if (pds[i] < byte.MaxValue)
                            mi = (byte)((mi * pds[i] + 255) >> 8);

                        if (mi != 0)
                        {
                            mr = (byte)((cr * mi + 255) >> 8);
                            mg = (byte)((cg * mi + 255) >> 8);
                            mb = (byte)((cb * mi + 255) >> 8);

                            ba = (byte)((psa[i] >> 24) & 0xFF);
                            br = (byte)((psa[i] >> 16) & 0xFF);
                            bg = (byte)((psa[i] >> 8) & 0xFF);
                            bb = (byte)(psa[i] & 0xFF);

                            // A fully transparent destination has nothing to multiply with, so the
                            // source is copied through instead of blended.
                            if (ba != 0)
                            {
                                na = (byte)((br * ba + 255) >> 8);
                                ng = (byte)((bg * ba + 255) >> 8);
                                nb = (byte)((bb * ba + 255) >> 8);

                                byte sa = (byte)(255 - ba);
                                byte sr = (byte)(255 - mi);

                                // Multiply: the product of both premultiplied colors, plus each
                                // color where the other side is transparent. Example: 255 and 128,
                                // both opaque, give about 128.
                                br = (byte)((mr * na + mr * sa + na * sr + 255) >> 8);
                                bg = (byte)((mg * ng + mg * sa + ng * sr + 255) >> 8);
                                bb = (byte)((mb * nb + mb * sa + nb * sr + 255) >> 8);
                                // Result alpha is the union a + b - a*b of source and destination
                                // alphas.
                                ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            }
                            else
                            {
                                // Over a transparent destination the raw, non-premultiplied source
                                // color is stored with the masked alpha.
                                br = cr;
                                bg = cg;
                                bb = cb;
                                ba = mi;
                            }
                            // Repacks as alpha, red, green, blue in the same layout as the reads.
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
            // The color channels are extracted once before the loop because they are the same for
            // every destination pixel.
            byte ba, br, bg, bb, na, nr, ng, nb, mr, mg, mb, mi;
            byte nr1 = (byte)((source >> 16) & 0xFF);
            byte ng1 = (byte)((source >> 8) & 0xFF);
            byte nb1 = (byte)(source & 0xFF);

            fixed (int* pa = destination)
            fixed (byte* pv = mask)
            {
                // psa is the mask cursor and pvs the destination cursor here.
                byte* psa = pv + maskOffset;
                int* pvs = pa + destinationOffset;
                for (int i = 0; i < count; i++)
                {
                    if (psa[i] != 0)
                    {
                        // Alpha is re-read each pixel because mi is scaled by the mask below.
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

                            if (ba != 0)
                            {
                                na = (byte)((br * ba + 255) >> 8);
                                ng = (byte)((bg * ba + 255) >> 8);
                                nb = (byte)((bb * ba + 255) >> 8);

                                byte sa = (byte)(255 - ba);
                                byte sr = (byte)(255 - mi);

                                br = (byte)((mr * na + mr * sa + na * sr + 255) >> 8);
                                bg = (byte)((mg * ng + mg * sa + ng * sr + 255) >> 8);
                                bb = (byte)((mb * nb + mb * sa + nb * sr + 255) >> 8);
                                ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            }
                            else
                            {
                                // Over a transparent destination the unscaled color channels are
                                // stored with the masked alpha.
                                br = nr1;
                                bg = ng1;
                                bb = nb1;
                                ba = mi;
                            }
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
            // Four-byte buffers store red, green, blue, alpha in that order.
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

                            // A zero destination alpha takes the copy path, so no product is taken
                            // against empty color.
                            if (ba != 0)
                            {
                                na = (byte)((br * ba + 255) >> 8);
                                ng = (byte)((bg * ba + 255) >> 8);
                                nb = (byte)((bb * ba + 255) >> 8);

                                byte sa = (byte)(255 - ba);
                                byte sr = (byte)(255 - mi);

                                br = (byte)((mr * na + mr * sa + na * sr + 255) >> 8);
                                bg = (byte)((mg * ng + mg * sa + ng * sr + 255) >> 8);
                                bb = (byte)((mb * nb + mb * sa + nb * sr + 255) >> 8);
                                ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            }
                            else
                            {
                                // The raw source color and masked alpha replace a fully
                                // transparent destination pixel.
                                br = cr;
                                bg = cg;
                                bb = cb;
                                ba = mi;
                            }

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
            // The packed color is split once; destination writes use the byte order red, green,
            // blue, alpha.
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

                            br = pvs[4 * i];
                            bg = pvs[4 * i + 1];
                            bb = pvs[4 * i + 2];
                            ba = pvs[4 * i + 3];

                            // A transparent destination pixel is replaced by the color rather than
                            // multiplied.
                            if (ba != 0)
                            {
                                na = (byte)((br * ba + 255) >> 8);
                                ng = (byte)((bg * ba + 255) >> 8);
                                nb = (byte)((bb * ba + 255) >> 8);

                                byte sa = (byte)(255 - ba);
                                byte sr = (byte)(255 - mi);

                                br = (byte)((mr * na + mr * sa + na * sr + 255) >> 8);
                                bg = (byte)((mg * ng + mg * sa + ng * sr + 255) >> 8);
                                bb = (byte)((mb * nb + mb * sa + nb * sr + 255) >> 8);
                                ba = (byte)((mi + ba) - ((mi * ba + 255) >> 8));
                            }
                            else
                            {
                                br = nr1;
                                bg = ng1;
                                bb = nb1;
                                ba = mi;
                            }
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
            // The destination is opaque three-byte, so its alpha is treated as 255 and no alpha is
            // written.
            const byte ba = 255; //Total alpha
            byte ma, br, bg, bb, nr, ng, nb, na, mr, mg, mb, mi;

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
                            // ma, mr and mg are premultiplied red, green and blue despite their
                            // names.
                            ma = (byte)((nr * mi + 255) >> 8);
                            mr = (byte)((ng * mi + 255) >> 8);
                            mg = (byte)((nb * mi + 255) >> 8);

                            br = psa[3 * i];
                            bg = psa[3 * i + 1];
                            bb = psa[3 * i + 2];

                            na = br;
                            ng = bg;
                            nb = bb;

                            // Here sa is the source transparency and sr the destination
                            // transparency, the reverse of the lighten class; sr is always zero
                            // since the alpha is 255.
                            byte sa = (byte)(255 - mi);
                            byte sr = (byte)(255 - ba);

                            // Multiply over an opaque destination is the product plus the
                            // destination seen through the uncovered part of the source. Example:
                            // a source of 128 at alpha 255 over 200 gives about 100.
                            br = (byte)((ma * na + ma * sr + na * sa + 255) >> 8);
                            bg = (byte)((mr * ng + mr * sr + ng * sa + 255) >> 8);
                            bb = (byte)((mg * nb + mg * sr + nb * sa + 255) >> 8);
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
            // The destination is opaque, so the alpha is fixed at 255 and only three color bytes
            // per pixel are read and written.
            const byte ba = 255; //Total alpha
            byte ma, br, bg, bb, nr, ng, nb, na, mr, mg, mb, mi;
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

                            br = pvs[3 * i];
                            bg = pvs[3 * i + 1];
                            bb = pvs[3 * i + 2];

                            na = br;
                            ng = bg;
                            nb = bb;

                            // With an opaque destination sr is zero, leaving product plus
                            // destination times source transparency.
                            byte sa = (byte)(255 - mi);
                            byte sr = (byte)(255 - ba);

                            br = (byte)((mr * na + mr * sr + na * sa + 255) >> 8);
                            bg = (byte)((mg * ng + mg * sr + ng * sa + 255) >> 8);
                            bb = (byte)((mb * nb + mb * sr + nb * sa + 255) >> 8);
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
            // The destination is opaque gray, one byte per pixel.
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
                            mr = na;

                            byte sa = (byte)(255 - mi);
                            byte sr = (byte)(255 - ba);

                            // Multiply in one channel: product of source and destination gray,
                            // plus the destination through the uncovered part of the source.
                            na = (byte)((mg * mr + mg * sr + mr * sa + 255) >> 8);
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
            const byte ba = 255; //Total alpha
            byte na, mr, mg, mi;
            // The gray value is in the low byte; the alpha is in the next byte and is read per
            // pixel.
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
                            mr = na;

                            byte sa = (byte)(255 - mi);
                            byte sr = (byte)(255 - ba);

                            // The single-channel multiply is the same as in the pixel-source
                            // overload.
                            na = (byte)((mg * mr + mg * sr + mr * sa + 255) >> 8);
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
            // The destination is gray and alpha, two bytes per pixel, and both are updated.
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
                            // The destination gray is premultiplied by its alpha.
                            mr = (byte)((na * ba + 255) >> 8);
                            byte sa = (byte)(255 - mi);
                            byte sr = (byte)(255 - ba);

                            // Multiply weighted by the transparency of each side. The result uses
                            // the old destination alpha, before it is replaced on the next line.
                            na = (byte)((mg * mr + mg * sr + mr * sa + 255) >> 8);
                            // Alpha becomes the union of the source and destination alphas.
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
            // Gray comes from the low byte and alpha from the byte above it.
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

                            na = pvs[2 * i];
                            ba = pvs[2 * i + 1];
                            mr = (byte)((na * ba + 255) >> 8);
                            byte sa = (byte)(255 - mi);
                            byte sr = (byte)(255 - ba);

                            // The same single-channel multiply as the pixel-source overload,
                            // against the fixed gray value.
                            na = (byte)((mg * mr + mg * sr + mr * sa + 255) >> 8);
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
