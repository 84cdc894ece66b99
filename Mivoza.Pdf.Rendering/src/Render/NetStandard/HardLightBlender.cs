/*
 * Implements the hard-light blend for each pixel layout the Blender offers: packed ARGB ints, four
 * bytes per pixel with alpha last, three opaque bytes, and one gray byte fed from gray-alpha
 * pairs. Every overload follows the same steps per pixel. It skips the pixel where the mask is 0,
 * scales the source alpha by partial mask coverage, and skips it again if that alpha is 0. It then
 * mixes each channel with one of two formulas, chosen by comparing twice the source channel with
 * the source alpha; that comparison and the alpha-complement terms treat channels as premultiplied
 * by alpha.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    internal class HardLightBlender : Blender
    {
        public HardLightBlender() { }

        /// <summary>
        /// Blends count packed ARGB source pixels into packed ARGB destination pixels, reading
        /// source, destination and mask each at its own offset plus i.
        /// </summary>
        internal override void BlendFourChannel(int[] destination, int destinationOffset, int count, 
            int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            {
                for (int i = 0; i < count; i++)
                {
                    // A zero mask byte leaves the destination pixel untouched without reading it.
                    if (mask[maskOffset + i] != 0)
                    {
                        byte a, b, c, e;
                        byte aa = (byte)(source[sourceOffset + i] >> 24 & 0xFF);
                        byte bb = (byte)(source[sourceOffset + i] >> 16 & 0xFF);
                        byte cc = (byte)(source[sourceOffset + i] >> 8 & 0xFF);
                        byte ee = (byte)(source[sourceOffset + i] & 0xFF);
                        // Partial coverage scales source alpha as aa * mask + 255 >> 8; for
                        // example, aa = 255 and mask = 128 give 32895 >> 8 = 128. A mask of 255
                        // skips the multiply and keeps aa as is.
                        if (mask[maskOffset + i] < 255)
                        {
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        // Source alpha that becomes 0 after masking leaves the destination
                        // unchanged.
                        if (aa != 0)
                        {
                            a = (byte)(destination[destinationOffset + i] >> 24 & 0xFF);
                            b = (byte)(destination[destinationOffset + i] >> 16 & 0xFF);
                            c = (byte)(destination[destinationOffset + i] >> 8 & 0xFF);
                            e = (byte)(destination[destinationOffset + i] & 0xFF);
                            // d and f are the complements of destination and source alpha, and l,
                            // the product of both alphas, is used only in the second branch.
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - aa);
                            int l = aa * a;
                            // When twice the source channel is below the source alpha, the first
                            // branch gives 2*Cs*Cb; otherwise the second gives As*Ab - 2(Ab -
                            // Cb)(As - Cs). Both add Cs*(255 - Ab) + Cb*(255 - As) and shift right
                            // by 8, and only the second adds 255 first. With both alphas 255,
                            // source 64 on backdrop 200 gives 128 * 200 >> 8 = 100, and source 200
                            // on backdrop 100 gives (65025 - 17050 + 255) >> 8 = 188.
                            b = (byte)((2 * bb < aa ? 2 * bb * b + bb * d + b * f : l - 2 * (a - b) * (aa - bb) + bb * d + b * f + 255) >> 8);
                            c = (byte)((2 * cc < aa ? 2 * cc * c + cc * d + c * f : l - 2 * (a - c) * (aa - cc) + cc * d + c * f + 255) >> 8);
                            e = (byte)((2 * ee < aa ? 2 * ee * e + ee * d + e * f : l - 2 * (a - e) * (aa - ee) + ee * d + e * f + 255) >> 8);
                            // Result alpha is the union aa + a - aa*a/255; for example, aa = 128
                            // over a = 255 gives 383 - 128 = 255, so an opaque destination stays
                            // opaque. It is computed after the channels because they need the old
                            // destination alpha.
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            // Each value occupies its own byte, so the additions act as a bitwise
                            // OR, with alpha in the top byte.
                            destination[destinationOffset + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the array overload, but one ARGB source color applies to every pixel, so only
        /// mask and destination vary along the span.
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
                        byte aa = (byte)(source >> 24 & 0xFF);
                        byte bb = (byte)(source >> 16 & 0xFF);
                        byte cc = (byte)(source >> 8 & 0xFF);
                        byte ee = (byte)(source & 0xFF);
                        if (mask[maskOffset + i] < 255)
                        {
                            // aa is re-extracted inside the loop, so each pixel's masking starts
                            // from the unscaled source alpha.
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
                            int l = aa * a;
                            b = (byte)((2 * bb < aa ? 2 * bb * b + bb * d + b * f : l - 2 * (a - b) * (aa - bb) + bb * d + b * f + 255) >> 8);
                            c = (byte)((2 * cc < aa ? 2 * cc * c + cc * d + c * f : l - 2 * (a - c) * (aa - cc) + cc * d + c * f + 255) >> 8);
                            e = (byte)((2 * ee < aa ? 2 * ee * e + ee * d + e * f : l - 2 * (a - e) * (aa - ee) + ee * d + e * f + 255) >> 8);
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            destination[destinationOffset + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Both byte arrays hold four bytes per pixel at 4 * i, with the three color channels first
        /// and alpha in the fourth byte.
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
                        byte aa = source[sourceOffset + 4 * i + 3];
                        if (mask[maskOffset + i] < 255)
                        {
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
                            int l = aa * a;
                            b = (byte)((2 * bb < aa ? 2 * bb * b + bb * d + b * f : l - 2 * (a - b) * (aa - bb) + bb * d + b * f + 255) >> 8);
                            c = (byte)((2 * cc < aa ? 2 * cc * c + cc * d + c * f : l - 2 * (a - c) * (aa - cc) + cc * d + c * f + 255) >> 8);
                            e = (byte)((2 * ee < aa ? 2 * ee * e + ee * d + e * f : l - 2 * (a - e) * (aa - ee) + ee * d + e * f + 255) >> 8);
                            // a is replaced only after the three channels, because each channel
                            // formula needs the old destination alpha.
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

        /// <summary>
        /// Takes one packed ARGB color and writes it into the four-byte layout. The channel from
        /// bits 16-23 lands in byte 0, bits 8-15 in byte 1, bits 0-7 in byte 2, and alpha in byte
        /// 3.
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
                            int l = aa * a;
                            b = (byte)((2 * bb < aa ? 2 * bb * b + bb * d + b * f : l - 2 * (a - b) * (aa - bb) + bb * d + b * f + 255) >> 8);
                            c = (byte)((2 * cc < aa ? 2 * cc * c + cc * d + c * f : l - 2 * (a - c) * (aa - cc) + cc * d + c * f + 255) >> 8);
                            e = (byte)((2 * ee < aa ? 2 * ee * e + ee * d + e * f : l - 2 * (a - e) * (aa - ee) + ee * d + e * f + 255) >> 8);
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

        /// <summary>
        /// Blends four-byte source pixels into a destination of three bytes per pixel with no alpha
        /// channel, so the source steps by 4 * i and the destination by 3 * i.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, 
            byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            // The backdrop is treated as fully opaque: d = 255 makes f = 0, which drops the
            // Cs*(255 - Ab) term, and l reduces to 255 * aa. No alpha is written back.
            byte d = 255;
            {
                for (int i = 0; i < count; i++)
                {
                    if (mask[maskOffset + i] != 0)
                    {
                        byte b, c, e;
                        byte bb = source[sourceOffset + 4 * i];
                        byte cc = source[sourceOffset + 4 * i + 1];
                        byte ee = source[sourceOffset + 4 * i + 2];
                        byte aa = source[sourceOffset + 4 * i + 3];
                        if (mask[maskOffset + i] < 255)
                        {
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        
                        if (aa != 0)
                        {
                            b = destination[destinationOffset + 3 * i];
                            c = destination[destinationOffset + 3 * i + 1];
                            e = destination[destinationOffset + 3 * i + 2];
                            byte f = (byte)(255 - d);
                            byte g = (byte)(255 - aa);
                            int l = aa * d;
                            b = (byte)((2 * bb < aa ? 2 * bb * b + bb * f + b * g : l - 2 * (d - b) * (aa - bb) + bb * f + b * g + 255) >> 8);
                            c = (byte)((2 * cc < aa ? 2 * cc * c + cc * f + c * g : l - 2 * (d - c) * (aa - cc) + cc * f + c * g + 255) >> 8);
                            e = (byte)((2 * ee < aa ? 2 * ee * e + ee * f + e * g : l - 2 * (d - e) * (aa - ee) + ee * f + e * g + 255) >> 8);
                            destination[destinationOffset + 3 * i] = b;
                            destination[destinationOffset + 3 * i + 1] = c;
                            destination[destinationOffset + 3 * i + 2] = e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one ARGB color over the opaque three-byte layout, with the same formula as the
        /// array overload.
        /// </summary>
        internal override void BlendThreeChannel(byte[] destination, int destinationOffset, int count, 
            int source, byte[] mask, int maskOffset)
        {
            byte d = 255;
            {
                for (int i = 0; i < count; i++)
                {
                    if (mask[maskOffset + i] != 0)
                    {
                        byte b, c, e;
                        byte aa = (byte)(source >> 24 & 0xFF);
                        byte bb = (byte)(source >> 16 & 0xFF);
                        byte cc = (byte)(source >> 8 & 0xFF);
                        byte ee = (byte)(source & 0xFF);
                        if (mask[maskOffset + i] < 255)
                        {
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            b = destination[destinationOffset + 3 * i];
                            c = destination[destinationOffset + 3 * i + 1];
                            e = destination[destinationOffset + 3 * i + 2];
                            byte f = (byte)(255 - d);
                            byte g = (byte)(255 - aa);
                            int l = aa * d;
                            b = (byte)((2 * bb < aa ? 2 * bb * b + bb * f + b * g : l - 2 * (d - b) * (aa - bb) + bb * f + b * g + 255) >> 8);
                            c = (byte)((2 * cc < aa ? 2 * cc * c + cc * f + c * g : l - 2 * (d - c) * (aa - cc) + cc * f + c * g + 255) >> 8);
                            e = (byte)((2 * ee < aa ? 2 * ee * e + ee * f + e * g : l - 2 * (d - e) * (aa - ee) + ee * f + e * g + 255) >> 8);
                            destination[destinationOffset + 3 * i] = b;
                            destination[destinationOffset + 3 * i + 1] = c;
                            destination[destinationOffset + 3 * i + 2] = e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The source holds gray-alpha pairs, gray at 2 * i and alpha at 2 * i + 1, and they are
        /// blended into one gray byte per destination pixel over an opaque backdrop.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, 
            byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte d = 255;
            {
                for (int i = 0; i < count; i++)
                {
                    if (mask[maskOffset + i] != 0)
                    {
                        byte b;
                        byte ee = source[sourceOffset + 2 * i];
                        byte aa = source[sourceOffset + 2 * i + 1];
                        if (mask[maskOffset + i] < 255)
                        {
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            b = destination[destinationOffset + i];
                            byte f = (byte)(255 - d);
                            byte g = (byte)(255 - aa);
                            int l = aa * d;
                            // With aa = 255, gray 100 over backdrop 180 takes the first branch:
                            // 200 * 180 >> 8 = 140.
                            b = (byte)((2 * ee < aa ? 2 * ee * b + ee * f + b * g : l - 2 * (d - b) * (aa - ee) + ee * f + b * g + 255) >> 8);
                            destination[destinationOffset + i] = b;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The packed source holds alpha in bits 8-15 and gray in bits 0-7, as
        /// GrayAlphaStripPainter.SetColor packs it; higher bits are ignored.
        /// </summary>
        internal override void BlendGray(byte[] destination, int destinationOffset, int count, 
            int source, byte[] mask, int maskOffset)
        {
            // Uses the same opaque-backdrop simplification as the three-channel overloads.
            byte d = 255;
            {
                for (int i = 0; i < count; i++)
                {
                    if (mask[maskOffset + i] != 0)
                    {
                        byte b;
                        byte aa = (byte)(source >> 8 & 0xFF);
                        byte ee = (byte)(source & 0xFF);
                        if (mask[maskOffset + i] < 255)
                        {
                            aa = (byte)(aa * mask[maskOffset + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            b = destination[destinationOffset + i];
                            byte f = (byte)(255 - d);
                            byte g = (byte)(255 - aa);
                            int l = aa * d;
                            b = (byte)((2 * ee < aa ? 2 * ee * b + ee * f + b * g : l - 2 * (d - b) * (aa - ee) + ee * f + b * g + 255) >> 8);
                            destination[destinationOffset + i] = b;
                        }
                    }
                }
            }
        }
    }
}
