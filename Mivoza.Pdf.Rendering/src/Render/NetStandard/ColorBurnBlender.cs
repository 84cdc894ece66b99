namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Compositing with the second blend formula. It uses integer arithmetic throughout, and pixels
    /// with a mask of 0 or an effective source alpha of 0 are left unchanged.
    /// </summary>
    class ColorBurnBlender : Blender
    {

        /// <summary>
        /// Packed per-pixel source onto a packed destination, with alpha in bits 24-31 and red,
        /// green and blue below it.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = 0;
            byte srcGreen = 0;
            byte srcBlue = 0;
            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcAlpha = (byte)((source[sourceOffset + i] >> 24) & 255);
                    srcRed = (byte)((source[sourceOffset + i] >> 16) & 255);
                    srcGreen = (byte)((source[sourceOffset + i] >> 8) & 255);
                    srcBlue = (byte)(source[sourceOffset + i] & 255);

                    // Scaling is skipped at full coverage, so a mask of 255 keeps the source alpha
                    // exact. The rounding formula also returns 255 for 255 * 255.
                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);

                    if (srcAlpha != 0)
                    {
                        dstAlpha = (byte)((destination[destinationOffset + i] >> 24) & 255);
                        dstRed = (byte)((destination[destinationOffset + i] >> 16) & 255);
                        dstGreen = (byte)((destination[destinationOffset + i] >> 8) & 255);
                        dstBlue = (byte)(destination[destinationOffset + i] & 255);
                        // Complements of the two alphas, each within 0 to 255.
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        // The cross products compare destination colour times source alpha against
                        // source colour times destination alpha. Their sum set against sa * da
                        // selects which branch of the per-channel formula applies.
                        int dstRedTerm = dstRed * srcAlpha;
                        int dstGreenTerm = dstGreen * srcAlpha;
                        int dstBlueTerm = dstBlue * srcAlpha;
                        int srcRedTerm = srcRed * dstAlpha;
                        int srcGreenTerm = srcGreen * dstAlpha;
                        int srcBlueTerm = srcBlue * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        // At or below the threshold the channel is s * (255 - da) + d * (255 -
                        // sa). Above it, sa * (excess) / s is added, plus 255 for rounding. The
                        // total is then shifted right by 8, which approximates dividing by 255.
                        dstRed = (byte)((((srcRedTerm + dstRedTerm) <= alphaProduct) ? (srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha) : (srcAlpha * (srcRedTerm + dstRedTerm - alphaProduct) / srcRed + srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha + 255)) >> 8);
                        dstGreen = (byte)((((srcGreenTerm + dstGreenTerm) <= alphaProduct) ? (srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha) : (srcAlpha * (srcGreenTerm + dstGreenTerm - alphaProduct) / srcGreen + srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha + 255)) >> 8);
                        dstBlue = (byte)((((srcBlueTerm + dstBlueTerm) <= alphaProduct) ? (srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha) : (srcAlpha * (srcBlueTerm + dstBlueTerm - alphaProduct) / srcBlue + srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha + 255)) >> 8);
                        // Result alpha is sa + da - sa * da / 255, rounded up. For example, 128
                        // and 128 give 128 + 128 - 64 = 192.
                        dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
                        // Channels are repacked as alpha, red, green and blue, in the same bit
                        // positions they were read from.
                        destination[destinationOffset + i] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
                    }
                }
            }
        }

        /// <summary>
        /// Solid packed colour with the same formula. Only the alpha is scaled by the mask, and the
        /// colour channels are used unscaled.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = (byte)((source >> 16) & 255);
            byte srcGreen = (byte)((source >> 8) & 255);
            byte srcBlue = (byte)(source & 255);

            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    // The alpha is reloaded from the colour each pixel, because the previous
                    // pixel's mask scaling overwrote it.
                    srcAlpha = (byte)((source >> 24) & 255);
                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);
                    if (srcAlpha != 0)
                    {
                        dstAlpha = (byte)((destination[destinationOffset + i] >> 24) & 255);
                        dstRed = (byte)((destination[destinationOffset + i] >> 16) & 255);
                        dstGreen = (byte)((destination[destinationOffset + i] >> 8) & 255);
                        dstBlue = (byte)(destination[destinationOffset + i] & 255);
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstRedTerm = dstRed * srcAlpha;
                        int dstGreenTerm = dstGreen * srcAlpha;
                        int dstBlueTerm = dstBlue * srcAlpha;
                        int srcRedTerm = srcRed * dstAlpha;
                        int srcGreenTerm = srcGreen * dstAlpha;
                        int srcBlueTerm = srcBlue * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstRed = (byte)((((srcRedTerm + dstRedTerm) <= alphaProduct) ? (srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha) : (srcAlpha * (srcRedTerm + dstRedTerm - alphaProduct) / srcRed + srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha + 255)) >> 8);
                        dstGreen = (byte)((((srcGreenTerm + dstGreenTerm) <= alphaProduct) ? (srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha) : (srcAlpha * (srcGreenTerm + dstGreenTerm - alphaProduct) / srcGreen + srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha + 255)) >> 8);
                        dstBlue = (byte)((((srcBlueTerm + dstBlueTerm) <= alphaProduct) ? (srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha) : (srcAlpha * (srcBlueTerm + dstBlueTerm - alphaProduct) / srcBlue + srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha + 255)) >> 8);
                        dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
                        destination[destinationOffset + i] = (dstAlpha << 24) + (dstRed << 16) + (dstGreen << 8) + dstBlue;
                    }
                }
            }
        }

        /// <summary>
        /// Four-channel R, G, B, A source onto a four-channel destination, four bytes per pixel,
        /// using the second formula.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = 0;
            byte srcGreen = 0;
            byte srcBlue = 0;
            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcRed = source[sourceOffset + i * 4];
                    srcGreen = source[sourceOffset + i * 4 + 1];
                    srcBlue = source[sourceOffset + i * 4 + 2];
                    srcAlpha = source[sourceOffset + i * 4 + 3];

                    // The mask scales only the source alpha, never the source colour channels.
                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);

                    if (srcAlpha != 0)
                    {
                        dstRed = destination[destinationOffset + i * 4];
                        dstGreen = destination[destinationOffset + i * 4 + 1];
                        dstBlue = destination[destinationOffset + i * 4 + 2];
                        dstAlpha = destination[destinationOffset + i * 4 + 3];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstRedTerm = dstRed * srcAlpha;
                        int dstGreenTerm = dstGreen * srcAlpha;
                        int dstBlueTerm = dstBlue * srcAlpha;
                        int srcRedTerm = srcRed * dstAlpha;
                        int srcGreenTerm = srcGreen * dstAlpha;
                        int srcBlueTerm = srcBlue * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstRed = (byte)((((srcRedTerm + dstRedTerm) <= alphaProduct) ? (srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha) : (srcAlpha * (srcRedTerm + dstRedTerm - alphaProduct) / srcRed + srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha + 255)) >> 8);
                        dstGreen = (byte)((((srcGreenTerm + dstGreenTerm) <= alphaProduct) ? (srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha) : (srcAlpha * (srcGreenTerm + dstGreenTerm - alphaProduct) / srcGreen + srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha + 255)) >> 8);
                        dstBlue = (byte)((((srcBlueTerm + dstBlueTerm) <= alphaProduct) ? (srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha) : (srcAlpha * (srcBlueTerm + dstBlueTerm - alphaProduct) / srcBlue + srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha + 255)) >> 8);
                        dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
                        destination[destinationOffset + i * 4] = dstRed;
                        destination[destinationOffset + i * 4 + 1] = dstGreen;
                        destination[destinationOffset + i * 4 + 2] = dstBlue;
                        destination[destinationOffset + i * 4 + 3] = dstAlpha;
                    }
                }
            }
        }

        /// <summary>
        /// Solid packed colour onto a four-channel R, G, B, A buffer, using the second formula.
        /// </summary>
        internal override void BlendFourChannel(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = (byte)((source >> 16) & 255);
            byte srcGreen = (byte)((source >> 8) & 255);
            byte srcBlue = (byte)(source & 255);

            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcAlpha = (byte)((source >> 24) & 255);

                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);

                    if (srcAlpha != 0)
                    {
                        dstRed = destination[destinationOffset + i * 4];
                        dstGreen = destination[destinationOffset + i * 4 + 1];
                        dstBlue = destination[destinationOffset + i * 4 + 2];
                        dstAlpha = destination[destinationOffset + i * 4 + 3];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstRedTerm = dstRed * srcAlpha;
                        int dstGreenTerm = dstGreen * srcAlpha;
                        int dstBlueTerm = dstBlue * srcAlpha;
                        int srcRedTerm = srcRed * dstAlpha;
                        int srcGreenTerm = srcGreen * dstAlpha;
                        int srcBlueTerm = srcBlue * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstRed = (byte)((((srcRedTerm + dstRedTerm) <= alphaProduct) ? (srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha) : (srcAlpha * (srcRedTerm + dstRedTerm - alphaProduct) / srcRed + srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha + 255)) >> 8);
                        dstGreen = (byte)((((srcGreenTerm + dstGreenTerm) <= alphaProduct) ? (srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha) : (srcAlpha * (srcGreenTerm + dstGreenTerm - alphaProduct) / srcGreen + srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha + 255)) >> 8);
                        dstBlue = (byte)((((srcBlueTerm + dstBlueTerm) <= alphaProduct) ? (srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha) : (srcAlpha * (srcBlueTerm + dstBlueTerm - alphaProduct) / srcBlue + srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha + 255)) >> 8);
                        dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
                        destination[destinationOffset + i * 4] = dstRed;
                        destination[destinationOffset + i * 4 + 1] = dstGreen;
                        destination[destinationOffset + i * 4 + 2] = dstBlue;
                        destination[destinationOffset + i * 4 + 3] = dstAlpha;
                    }
                }
            }
        }

        /// <summary>
        /// Four-channel source onto a three-channel R, G, B destination. The destination alpha is
        /// fixed at 255, so inverseDstAlpha is always 0 and only the source's complement weights
        /// the destination.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = byte.MaxValue;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = 0;
            byte srcGreen = 0;
            byte srcBlue = 0;
            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcRed = source[sourceOffset + i * 4];
                    srcGreen = source[sourceOffset + i * 4 + 1];
                    srcBlue = source[sourceOffset + i * 4 + 2];
                    srcAlpha = source[sourceOffset + i * 4 + 3];

                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);

                    if (srcAlpha != 0)
                    {
                        // The destination stride is three bytes, while the source stride is four.
                        dstRed = destination[destinationOffset + i * 3];
                        dstGreen = destination[destinationOffset + i * 3 + 1];
                        dstBlue = destination[destinationOffset + i * 3 + 2];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstRedTerm = dstRed * srcAlpha;
                        int dstGreenTerm = dstGreen * srcAlpha;
                        int dstBlueTerm = dstBlue * srcAlpha;
                        int srcRedTerm = srcRed * dstAlpha;
                        int srcGreenTerm = srcGreen * dstAlpha;
                        int srcBlueTerm = srcBlue * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstRed = (byte)((((srcRedTerm + dstRedTerm) <= alphaProduct) ? (srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha) : (srcAlpha * (srcRedTerm + dstRedTerm - alphaProduct) / srcRed + srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha + 255)) >> 8);
                        dstGreen = (byte)((((srcGreenTerm + dstGreenTerm) <= alphaProduct) ? (srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha) : (srcAlpha * (srcGreenTerm + dstGreenTerm - alphaProduct) / srcGreen + srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha + 255)) >> 8);
                        dstBlue = (byte)((((srcBlueTerm + dstBlueTerm) <= alphaProduct) ? (srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha) : (srcAlpha * (srcBlueTerm + dstBlueTerm - alphaProduct) / srcBlue + srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha + 255)) >> 8);
                        destination[destinationOffset + i * 3] = dstRed;
                        destination[destinationOffset + i * 3 + 1] = dstGreen;
                        destination[destinationOffset + i * 3 + 2] = dstBlue;
                    }
                }
            }
        }

        /// <summary>
        /// Solid colour onto a three-channel destination that is treated as opaque.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte dstAlpha = byte.MaxValue;
            byte dstRed = 0;
            byte dstGreen = 0;
            byte dstBlue = 0;
            byte srcAlpha = 0;
            byte srcRed = 0;
            byte srcGreen = 0;
            byte srcBlue = 0;
            byte colorRed = (byte)((source >> 16) & 255);
            byte colorGreen = (byte)((source >> 8) & 255);
            byte colorBlue = (byte)(source & 255);
            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcAlpha = (byte)((source >> 24) & 255);
                    srcRed = colorRed;
                    srcGreen = colorGreen;
                    srcBlue = colorBlue;

                    // Unlike the other solid overloads, a partial mask here scales the colour
                    // channels as well as the alpha. For example, a mask of 128 with red 255 gives
                    // (32640 + 255) >> 8 = 128.
                    if (mask[maskOffset + i] < 255)
                    {
                        srcRed = (byte)((srcRed * mask[maskOffset + i] + 255) >> 8);
                        srcGreen = (byte)((srcGreen * mask[maskOffset + i] + 255) >> 8);
                        srcBlue = (byte)((srcBlue * mask[maskOffset + i] + 255) >> 8);
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);
                    }
                    if (srcAlpha != 0)
                    {
                        dstRed = destination[destinationOffset + i * 3];
                        dstGreen = destination[destinationOffset + i * 3 + 1];
                        dstBlue = destination[destinationOffset + i * 3 + 2];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstRedTerm = dstRed * srcAlpha;
                        int dstGreenTerm = dstGreen * srcAlpha;
                        int dstBlueTerm = dstBlue * srcAlpha;
                        int srcRedTerm = srcRed * dstAlpha;
                        int srcGreenTerm = srcGreen * dstAlpha;
                        int srcBlueTerm = srcBlue * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstRed = (byte)((((srcRedTerm + dstRedTerm) <= alphaProduct) ? (srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha) : (srcAlpha * (srcRedTerm + dstRedTerm - alphaProduct) / srcRed + srcRed * inverseDstAlpha + dstRed * inverseSrcAlpha + 255)) >> 8);
                        dstGreen = (byte)((((srcGreenTerm + dstGreenTerm) <= alphaProduct) ? (srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha) : (srcAlpha * (srcGreenTerm + dstGreenTerm - alphaProduct) / srcGreen + srcGreen * inverseDstAlpha + dstGreen * inverseSrcAlpha + 255)) >> 8);
                        dstBlue = (byte)((((srcBlueTerm + dstBlueTerm) <= alphaProduct) ? (srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha) : (srcAlpha * (srcBlueTerm + dstBlueTerm - alphaProduct) / srcBlue + srcBlue * inverseDstAlpha + dstBlue * inverseSrcAlpha + 255)) >> 8);
                        destination[destinationOffset + i * 3] = dstRed;
                        destination[destinationOffset + i * 3 + 1] = dstGreen;
                        destination[destinationOffset + i * 3 + 2] = dstBlue;
                    }
                }
            }
        }

        /// <summary>
        /// Gray-with-alpha source, two bytes per pixel, onto a plain gray destination. The
        /// destination alpha is fixed at 255 because the buffer stores none.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = byte.MaxValue;
            byte srcAlpha = 0;
            byte dstGray = 0;
            byte srcGray = 0;
            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcGray = source[sourceOffset + i * 2];
                    srcAlpha = source[sourceOffset + i * 2 + 1];

                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);

                    if (srcAlpha != 0)
                    {
                        dstGray = destination[destinationOffset + i];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstTerm = dstGray * srcAlpha;
                        int srcTerm = srcGray * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstGray = (byte)((((srcTerm + dstTerm) <= alphaProduct) ? (srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha) : (srcAlpha * (srcTerm + dstTerm - alphaProduct) / srcGray + srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha + 255)) >> 8);
                        destination[destinationOffset + i] = dstGray;
                    }
                }
            }
        }

        /// <summary>
        /// Solid gray colour (gray in bits 0-7, alpha in 8-15) onto a plain gray destination
        /// treated as opaque.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte dstAlpha = byte.MaxValue;
            byte dstGray = 0;
            byte srcAlpha = 0;
            byte colorAlpha = (byte)((source >> 8) & 255);
            byte srcGray = (byte)(source & 255);
            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    // The alpha is restored from the colour each pixel, because mask scaling
                    // overwrites srcAlpha.
                    srcAlpha = colorAlpha;
                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);

                    if (srcAlpha != 0)
                    {
                        dstGray = destination[destinationOffset + i];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstTerm = dstGray * srcAlpha;
                        int srcTerm = srcGray * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstGray = (byte)((((srcTerm + dstTerm) <= alphaProduct) ? (srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha) : (srcAlpha * (srcTerm + dstTerm - alphaProduct) / srcGray + srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha + 255)) >> 8);
                        destination[destinationOffset + i] = dstGray;
                    }
                }
            }
        }

        /// <summary>
        /// Gray-with-alpha source onto a gray-with-alpha destination, both gray then alpha. The
        /// destination alpha is updated with the union formula.
        /// </summary>
        internal override void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte dstAlpha = 0;
            byte dstGray = 0;
            byte srcAlpha = 0;
            byte srcGray = 0;
            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcGray = source[sourceOffset + i * 2];
                    srcAlpha = source[sourceOffset + i * 2 + 1];
                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);

                    if (srcAlpha != 0)
                    {
                        dstGray = destination[destinationOffset + i * 2];
                        dstAlpha = destination[destinationOffset + i * 2 + 1];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstTerm = dstGray * srcAlpha;
                        int srcTerm = srcGray * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstGray = (byte)((((srcTerm + dstTerm) <= alphaProduct) ? (srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha) : (srcAlpha * (srcTerm + dstTerm - alphaProduct) / srcGray + srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha + 255)) >> 8);
                        // Alpha is computed after the gray channel, because the gray formula needs
                        // the old destination alpha.
                        dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
                        destination[destinationOffset + i * 2] = dstGray;
                        destination[destinationOffset + i * 2 + 1] = dstAlpha;
                    }
                }
            }
        }

        /// <summary>
        /// Solid gray colour onto a gray-with-alpha buffer. The initial destination alpha of 255 is
        /// replaced by each pixel's stored alpha before use.
        /// </summary>
        internal override void BlendGrayAlpha(byte[] destination, int destinationOffset, int count, int source, byte[] mask, int maskOffset)
        {
            byte dstAlpha = byte.MaxValue;
            byte dstGray = 0;
            byte srcAlpha = 0;
            byte colorAlpha = (byte)((source >> 8) & 255);
            byte srcGray = (byte)(source & 255);

            for (int i = 0; i < count; i++)
            {
                if (mask[maskOffset + i] != 0)
                {
                    srcAlpha = colorAlpha;
                    if (mask[maskOffset + i] < 255)
                        srcAlpha = (byte)((srcAlpha * mask[maskOffset + i] + 255) >> 8);
                    if (srcAlpha != 0)
                    {
                        dstGray = destination[destinationOffset + i * 2];
                        dstAlpha = destination[destinationOffset + i * 2 + 1];
                        byte inverseDstAlpha = (byte)(255 - dstAlpha);
                        byte inverseSrcAlpha = (byte)(255 - srcAlpha);
                        int dstTerm = dstGray * srcAlpha;
                        int srcTerm = srcGray * dstAlpha;
                        int alphaProduct = srcAlpha * dstAlpha;
                        dstGray = (byte)((((srcTerm + dstTerm) <= alphaProduct) ? (srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha) : (srcAlpha * (srcTerm + dstTerm - alphaProduct) / srcGray + srcGray * inverseDstAlpha + dstGray * inverseSrcAlpha + 255)) >> 8);
                        // For example, source alpha 255 gives 255 + da - da = 255, so full source
                        // coverage always makes the pixel opaque.
                        dstAlpha = (byte)(srcAlpha + dstAlpha - ((srcAlpha * dstAlpha + 255) >> 8));
                        destination[destinationOffset + i * 2] = dstGray;
                        destination[destinationOffset + i * 2 + 1] = dstAlpha;
                    }
                }
            }
        }
    }
}
