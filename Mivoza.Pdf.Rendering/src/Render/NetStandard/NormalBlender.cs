/*
 * Implements normal source-over blending for the Blender base class. Each overload walks count
 * pixels and leaves a pixel untouched when its mask byte or its source alpha is zero. Otherwise it
 * mixes source into destination by a weight built from mask coverage times source alpha. The
 * overloads differ by destination layout (packed ARGB ints, four-byte RGBA, three-byte RGB,
 * one-byte gray, two-byte gray and alpha) and by source: a per-pixel buffer at sourceOffset, or
 * one packed colour for the whole span. Destinations that carry alpha also get a combined alpha,
 * with the colour weight rescaled by it. The mask is always one byte per pixel.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    class NormalBlender : Blender
    {
        /// <summary>
        /// Blends per-pixel packed ARGB source ints into packed ARGB destination ints, one int per
        /// pixel on both sides.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] containerSet, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte srcAlpha = 0;
            byte srcRed = 0;
            byte srcGreen = 0;
            byte srcBlue = 0;
            byte dstBlue = 0;
            double weight = 0.0;
            double inverseWeight = 0.0;
            double resultAlpha = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0)
                {
                    // Alpha is in the top byte. Because >> on a negative int copies the sign bit,
                    // the & 0xFF is what leaves a plain 0 to 255 value.
                    srcAlpha = (byte)((containerSet[sourceOffset + index] >> 24) & 0xFF);
                    if (srcAlpha != 0)
                    {
                        // Scales source alpha by mask coverage with (a*m+255)>>8. For example, 255
                        // and 255 give (65025+255)>>8 = 255, and 128 and 255 give 128. Any pair of
                        // nonzero values gives at least 1, so the weight computed below stays
                        // above zero.
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 0xFF) >> 8);
                        // A fully opaque result replaces the destination word with the source word
                        // and skips the arithmetic.
                        if (srcAlpha == 0xFF)
                            destination[destinationOffset + index] = containerSet[sourceOffset + index];
                        else
                        {
                            srcRed = (byte)((containerSet[sourceOffset + index] >> 16) & 0xFF);
                            srcGreen = (byte)((containerSet[sourceOffset + index] >> 8) & 0xFF);
                            srcBlue = (byte)(containerSet[sourceOffset + index] & 0xFF);
                            dstAlpha = (byte)((destination[destinationOffset + index] >> 24) & 0xFF);
                            dstRed = (byte)((destination[destinationOffset + index] >> 16) & 0xFF);
                            dstGreen = (byte)((destination[destinationOffset + index] >> 8) & 0xFF);
                            dstBlue = (byte)(destination[destinationOffset + index] & 0xFF);
                            weight = srcAlpha / 255.0;
                            // For a destination that is not opaque, the combined alpha is da + w -
                            // da*w. The colour weight is divided by it, so the source counts by
                            // its share of the final coverage. A destination alpha of 0 makes the
                            // weight 1, so the source colour replaces the destination colour.
                            if (dstAlpha != 0xFF)
                            {
                                resultAlpha = dstAlpha / 255.0;
                                resultAlpha = resultAlpha + weight - resultAlpha * weight;
                                // With both alphas at 128: 0.502 + 0.502 - 0.252 = 0.752. This is
                                // stored as (byte)191.75 = 191, and the weight becomes about 0.67.
                                dstAlpha = (byte)(resultAlpha * 255.0);
                                weight /= resultAlpha;
                            }
                            // Since the combined alpha is w + da*(1-w), which is at least w, the
                            // rescaled weight stays within 0 to 1 and inverseWeight is never
                            // negative.
                            inverseWeight = 1.0 - weight;
                            // Channels are interpolated in double and truncated by the byte cast,
                            // not rounded, so a mix of 127.9 is stored as 127.
                            dstBlue = (byte)(dstBlue * inverseWeight + srcBlue * weight);
                            dstGreen = (byte)(dstGreen * inverseWeight + srcGreen * weight);
                            dstRed = (byte)(dstRed * inverseWeight + srcRed * weight);
                            // Repacks alpha, red, green and blue into one int. The fields do not
                            // overlap, so adding them gives the same bits as or-ing them, even
                            // when the alpha shift makes the int negative.
                            destination[destinationOffset + index] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Same blend as the per-pixel int overload, but with one packed colour for every pixel.
        /// Red, green and blue are unpacked once before the loop.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = (byte)((containerSet >> 16) & 255);
            byte srcGreen = (byte)((containerSet >> 8) & 255);
            byte srcBlue = (byte)(containerSet & 255);
            double weight = 0.0;
            double inverseWeight = 0.0;
            double resultAlpha = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0)
                {
                    // Alpha is re-read on each pass because the mask scaling just below overwrites
                    // srcAlpha with the previous pixel's scaled value.
                    srcAlpha = (byte)((containerSet >> 24) & 255);
                    if (srcAlpha != 0)
                    {
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
                        // At full scaled alpha, the packed colour itself is stored, including its
                        // own alpha byte.
                        if (srcAlpha == 255)
                            destination[destinationOffset + index] = containerSet;
                        else
                        {
                            dstAlpha = (byte)((destination[destinationOffset + index] >> 24) & 255);
                            dstRed = (byte)((destination[destinationOffset + index] >> 16) & 255);
                            dstGreen = (byte)((destination[destinationOffset + index] >> 8) & 255);
                            dstBlue = (byte)(destination[destinationOffset + index] & 255);
                            weight = srcAlpha / 255.0;
                            if (dstAlpha != 255)
                            {
                                resultAlpha = dstAlpha / 255.0;
                                resultAlpha = resultAlpha + weight - resultAlpha * weight;
                                dstAlpha = (byte)(resultAlpha * 255.0);
                                weight /= resultAlpha;
                            }
                            inverseWeight = 1.0 - weight;
                            dstBlue = (byte)(dstBlue * inverseWeight + srcBlue * weight);
                            dstGreen = (byte)(dstGreen * inverseWeight + srcGreen * weight);
                            dstRed = (byte)(dstRed * inverseWeight + srcRed * weight);
                            destination[destinationOffset + index] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Works on byte buffers of four bytes per pixel in red, green, blue, alpha order. Pixel i
        /// starts at offset + i*4 in both source and destination, while the mask stays one byte per
        /// pixel.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            double weight = 0.0;
            double inverseWeight = 0.0;
            double resultAlpha = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0)
                {
                    srcAlpha = containerSet[sourceOffset + index * 4 + 3];
                    if (srcAlpha != 0)
                    {
                        byte srcRed = containerSet[sourceOffset + index * 4];
                        byte srcGreen = containerSet[sourceOffset + index * 4 + 1];
                        byte srcBlue = containerSet[sourceOffset + index * 4 + 2];
                        dstRed = destination[destinationOffset + index * 4];
                        dstGreen = destination[destinationOffset + index * 4 + 1];
                        dstBlue = destination[destinationOffset + index * 4 + 2];
                        dstAlpha = destination[destinationOffset + index * 4 + 3];
                        // Unlike the int overloads, the weight is mask*alpha/65025 in double, with
                        // no 8-bit rounding and no opaque shortcut. Mask 255 and alpha 255 give a
                        // weight of 1, so the result equals the source colour and alpha becomes
                        // 255.
                        weight = mask[maskOffset + index] * srcAlpha / 255.0 / 255.0;
                        if (dstAlpha != 255)
                        {
                            resultAlpha = dstAlpha / 255.0;
                            resultAlpha = resultAlpha + weight - resultAlpha * weight;
                            dstAlpha = (byte)(resultAlpha * 255.0);
                            weight /= resultAlpha;
                        }
                        inverseWeight = 1.0 - weight;
                        dstBlue = (byte)(dstBlue * inverseWeight + srcBlue * weight);
                        dstGreen = (byte)(dstGreen * inverseWeight + srcGreen * weight);
                        dstRed = (byte)(dstRed * inverseWeight + srcRed * weight);
                        destination[destinationOffset + index * 4] = dstRed;
                        destination[destinationOffset + index * 4 + 1] = dstGreen;
                        destination[destinationOffset + index * 4 + 2] = dstBlue;
                        destination[destinationOffset + index * 4 + 3] = dstAlpha;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Blends one packed ARGB colour into four-byte red, green, blue, alpha pixels.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = (byte)((containerSet >> 16) & 255);
            byte srcGreen = (byte)((containerSet >> 8) & 255);
            byte srcBlue = (byte)(containerSet & 255);
            double weight = 0.0;
            double inverseWeight = 0.0;
            double resultAlpha = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0)
                {
                    // Re-read on each pass because srcAlpha is overwritten with the mask-scaled
                    // value a few lines below.
                    srcAlpha = (byte)((containerSet >> 24) & 255);
                    if (srcAlpha != 0)
                    {
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + index] + 255) >> 8);
                        // At full scaled alpha, the colour bytes are written directly and the
                        // stored alpha is 255.
                        if (srcAlpha == 255)
                        {
                            destination[destinationOffset + index * 4] = srcRed;
                            destination[destinationOffset + index * 4 + 1] = srcGreen;
                            destination[destinationOffset + index * 4 + 2] = srcBlue;
                            destination[destinationOffset + index * 4 + 3] = srcAlpha;
                        }
                        else
                        {
                            dstRed = destination[destinationOffset + index * 4];
                            dstGreen = destination[destinationOffset + index * 4 + 1];
                            dstBlue = destination[destinationOffset + index * 4 + 2];
                            dstAlpha = destination[destinationOffset + index * 4 + 3];
                            // The weight here comes from the 8-bit scaled alpha. Mask 100 and
                            // alpha 100 give (10000+255)>>8 = 40, so 40/255 ≈ 0.157, where the
                            // byte-buffer formula would give 10000/65025 ≈ 0.154.
                            weight = srcAlpha / 255.0;
                            if (dstAlpha != 255)
                            {
                                resultAlpha = dstAlpha / 255.0;
                                resultAlpha = resultAlpha + weight - resultAlpha * weight;
                                dstAlpha = (byte)(resultAlpha * 255.0);
                                weight /= resultAlpha;
                            }
                            inverseWeight = 1.0 - weight;
                            dstBlue = (byte)(dstBlue * inverseWeight + srcBlue * weight);
                            dstGreen = (byte)(dstGreen * inverseWeight + srcGreen * weight);
                            dstRed = (byte)(dstRed * inverseWeight + srcRed * weight);
                            destination[destinationOffset + index * 4] = dstRed;
                            destination[destinationOffset + index * 4 + 1] = dstGreen;
                            destination[destinationOffset + index * 4 + 2] = dstBlue;
                            destination[destinationOffset + index * 4 + 3] = dstAlpha;
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// The destination has three bytes per pixel (red, green, blue) and no alpha, while the
        /// source has four bytes with alpha. With no destination coverage to combine, this is a
        /// plain interpolation by the weight.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcRed = 0;
            byte srcAlpha = 0;
            byte srcGreen = 0;
            byte srcBlue = 0;
            double weight = 0.0;
            double inverseWeight = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0)
                {
                    srcAlpha = containerSet[sourceOffset + index * 4 + 3];
                    if (srcAlpha != 0)
                    {
                        srcRed = containerSet[sourceOffset + index * 4];
                        srcGreen = containerSet[sourceOffset + index * 4 + 1];
                        srcBlue = containerSet[sourceOffset + index * 4 + 2];
                        dstRed = destination[destinationOffset + index * 3];
                        dstGreen = destination[destinationOffset + index * 3 + 1];
                        dstBlue = destination[destinationOffset + index * 3 + 2];
                        // Mask 128 and alpha 255 give 32640/65025 ≈ 0.502. Destination red 0 and
                        // source red 200 then give (byte)100.4 = 100.
                        weight = mask[maskOffset + index] * srcAlpha / 255.0 / 255.0;
                        inverseWeight = 1.0 - weight;
                        dstBlue = (byte)(dstBlue * inverseWeight + srcBlue * weight);
                        dstGreen = (byte)(dstGreen * inverseWeight + srcGreen * weight);
                        dstRed = (byte)(dstRed * inverseWeight + srcRed * weight);
                        destination[destinationOffset + index * 3] = dstRed;
                        destination[destinationOffset + index * 3 + 1] = dstGreen;
                        destination[destinationOffset + index * 3 + 2] = dstBlue;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Solid-colour form for three-byte destinations. Source alpha is fixed for the span, so it
        /// is tested together with the mask and is never rescaled.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset)
        {
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = (byte)((containerSet >> 24) & 255);
            byte srcRed = (byte)((containerSet >> 16) & 255);
            byte srcGreen = (byte)((containerSet >> 8) & 255);
            byte srcBlue = (byte)(containerSet & 255);
            double weight = 0.0;
            double inverseWeight = 0.0;
            int index = 0;
            while (index < count)
            {
                // Both checks sit in one condition, so a colour with zero alpha leaves the whole
                // span unchanged.
                if (mask[maskOffset + index] != 0 && srcAlpha != 0)
                {
                    dstRed = destination[destinationOffset + index * 3];
                    dstGreen = destination[destinationOffset + index * 3 + 1];
                    dstBlue = destination[destinationOffset + index * 3 + 2];
                    weight = mask[maskOffset + index] * srcAlpha / 255.0 / 255.0;
                    inverseWeight = 1.0 - weight;
                    dstBlue = (byte)(dstBlue * inverseWeight + srcBlue * weight);
                    dstGreen = (byte)(dstGreen * inverseWeight + srcGreen * weight);
                    dstRed = (byte)(dstRed * inverseWeight + srcRed * weight);
                    destination[destinationOffset + index * 3] = dstRed;
                    destination[destinationOffset + index * 3 + 1] = dstGreen;
                    destination[destinationOffset + index * 3 + 2] = dstBlue;
                }
                index++;
            }
        }

        /// <summary>
        /// The gray destination has one byte per pixel. Source pixels are two bytes, gray then
        /// alpha, at sourceOffset + i*2, and only the destination gray is changed.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstGray = 0;
            byte srcAlpha = 0;
            byte srcGray = 0;
            double weight = 0.0;
            double inverseWeight = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0)
                {
                    srcAlpha = containerSet[sourceOffset + index * 2 + 1];
                    if (srcAlpha != 0)
                    {
                        srcGray = containerSet[sourceOffset + index * 2];
                        dstGray = destination[destinationOffset + index];
                        // Mask 255 and alpha 51 give a weight of 0.2. Destination 100 and source
                        // 201 then give 80 + 40.2, stored as 120.
                        weight = mask[maskOffset + index] * srcAlpha / 255.0 / 255.0;
                        inverseWeight = 1.0 - weight;
                        dstGray = (byte)(dstGray * inverseWeight + srcGray * weight);
                        destination[destinationOffset + index] = dstGray;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Solid gray colour: the low byte of containerSet is gray and the next byte is alpha.
        /// Higher bits are ignored.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset)
        {
            byte dstGray = 0;
            byte srcAlpha = (byte)((containerSet >> 8) & 255);
            byte srcGray = (byte)(containerSet & 255);
            double weight = 0.0;
            double inverseWeight = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0 && srcAlpha != 0)
                {
                    dstGray = destination[destinationOffset + index];
                    weight = mask[maskOffset + index] * srcAlpha / 255.0 / 255.0;
                    inverseWeight = 1.0 - weight;
                    dstGray = (byte)(dstGray * inverseWeight + srcGray * weight);
                    destination[destinationOffset + index] = dstGray;
                }
                index++;
            }
        }

        /// <summary>
        /// Both buffers hold gray then alpha, two bytes per pixel. Alpha is combined as da + w -
        /// da*w and the weight is rescaled by it, as in the four-channel overloads, so a
        /// destination alpha of 0 takes the source gray outright.
        /// </summary>
        internal override void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, byte[] containerSet, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstGray = 0;
            byte srcAlpha = 0;
            byte srcGray = 0;
            double weight = 0.0;
            double inverseWeight = 0.0;
            double resultAlpha = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0)
                {
                    srcAlpha = containerSet[sourceOffset + index * 2 + 1];
                    if (srcAlpha != 0)
                    {
                        srcGray = containerSet[sourceOffset + index * 2];
                        dstGray = destination[destinationOffset + index * 2];
                        dstAlpha = destination[destinationOffset + index * 2 + 1];
                        weight = mask[maskOffset + index] * srcAlpha / 255.0 / 255.0;
                        if (dstAlpha != 255)
                        {
                            resultAlpha = dstAlpha / 255.0;
                            resultAlpha = resultAlpha + weight - resultAlpha * weight;
                            dstAlpha = (byte)(resultAlpha * 255.0);
                            weight /= resultAlpha;
                        }
                        inverseWeight = 1.0 - weight;
                        dstGray = (byte)(dstGray * inverseWeight + srcGray * weight);
                        destination[destinationOffset + index * 2] = dstGray;
                        destination[destinationOffset + index * 2 + 1] = dstAlpha;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Blends one gray-and-alpha colour (gray in the low byte, alpha in the next) into two-byte
        /// gray and alpha pixels.
        /// </summary>
        internal override void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, int containerSet, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstGray = 0;
            byte srcAlpha = (byte)((containerSet >> 8) & 255);
            byte srcGray = (byte)(containerSet & 255);
            double weight = 0.0;
            double inverseWeight = 0.0;
            double resultAlpha = 0.0;
            int index = 0;
            while (index < count)
            {
                if (mask[maskOffset + index] != 0 && srcAlpha != 0)
                {
                    dstGray = destination[destinationOffset + index * 2];
                    dstAlpha = destination[destinationOffset + index * 2 + 1];
                    weight = mask[maskOffset + index] * srcAlpha / 255.0 / 255.0;
                    // An opaque destination keeps alpha 255 and blends gray by the unscaled
                    // weight.
                    if (dstAlpha != 255)
                    {
                        resultAlpha = dstAlpha / 255.0;
                        resultAlpha = resultAlpha + weight - resultAlpha * weight;
                        dstAlpha = (byte)(resultAlpha * 255.0);
                        weight /= resultAlpha;
                    }
                    inverseWeight = 1.0 - weight;
                    dstGray = (byte)(dstGray * inverseWeight + srcGray * weight);
                    destination[destinationOffset + index * 2] = dstGray;
                    destination[destinationOffset + index * 2 + 1] = dstAlpha;
                }
                index++;
            }
        }
    }
}
