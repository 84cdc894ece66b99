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

        internal override void BlendFourChannel(int[] address, int previousAddress, int outputMap, 
            int[] containerSet, int variableEnabled, byte[] parentContainer, int idHandle)
        {
            {
                for (int i = 0; i < outputMap; i++)
                {
                    if (parentContainer[idHandle + i] != 0)
                    {
                        byte a, b, c, e;
                        byte aa = (byte)(containerSet[variableEnabled + i] >> 24 & 0xFF);
                        byte bb = (byte)(containerSet[variableEnabled + i] >> 16 & 0xFF);
                        byte cc = (byte)(containerSet[variableEnabled + i] >> 8 & 0xFF);
                        byte ee = (byte)(containerSet[variableEnabled + i] & 0xFF);
                        if (parentContainer[idHandle + i] < 255)
                        {
                            bb = (byte)(bb * parentContainer[idHandle + i] + 255 >> 8);
                            cc = (byte)(cc * parentContainer[idHandle + i] + 255 >> 8);
                            ee = (byte)(ee * parentContainer[idHandle + i] + 255 >> 8);
                            aa = (byte)(aa * parentContainer[idHandle + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            a = (byte)(address[previousAddress + i] >> 24 & 0xFF);
                            b = (byte)(address[previousAddress + i] >> 16 & 0xFF);
                            c = (byte)(address[previousAddress + i] >> 8 & 0xFF);
                            e = (byte)(address[previousAddress + i] & 0xFF);
                            // d and f are the backdrop and source transparency. They carry each
                            // side through unchanged where the other has no alpha.
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - aa);
                            // When both pixels are opaque, d and f are 0. Source 100 and backdrop
                            // 50 then give (25500 + 12750 - 10000 + 255) >> 8 = 111, close to 150
                            // - 2*100*50/255.
                            b = (byte)(bb * a + b * aa - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            c = (byte)(cc * a + c * aa - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * aa - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            // Alpha uses the same union rule as the other modes. It is computed
                            // after the colours because they still read the old a.
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            address[previousAddress + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exclusion with one solid ARGB colour applied under a per-pixel mask.
        /// </summary>
        internal override void BlendFourChannel(int[] address, int previousAddress, int outputMap, 
            int containerSet, byte[] variableEnabled, int parentContainer)
        {
            {
                for (int i = 0; i < outputMap; i++)
                {
                    if (variableEnabled[parentContainer + i] != 0)
                    {
                        byte a, b, c, e;
                        byte aa = (byte)(containerSet >> 24 & 0xFF);
                        byte bb = (byte)(containerSet >> 16 & 0xFF);
                        byte cc = (byte)(containerSet >> 8 & 0xFF);
                        byte ee = (byte)(containerSet & 0xFF);
                        if (variableEnabled[parentContainer + i] < 255)
                        {
                            bb = (byte)(bb * variableEnabled[parentContainer + i] + 255 >> 8);
                            cc = (byte)(cc * variableEnabled[parentContainer + i] + 255 >> 8);
                            ee = (byte)(ee * variableEnabled[parentContainer + i] + 255 >> 8);
                            aa = (byte)(aa * variableEnabled[parentContainer + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            a = (byte)(address[previousAddress + i] >> 24 & 0xFF);
                            b = (byte)(address[previousAddress + i] >> 16 & 0xFF);
                            c = (byte)(address[previousAddress + i] >> 8 & 0xFF);
                            e = (byte)(address[previousAddress + i] & 0xFF);
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - aa);
                            b = (byte)(bb * a + b * aa - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            c = (byte)(cc * a + c * aa - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * aa - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            address[previousAddress + i] = (a << 24) + (b << 16) + (c << 8) + e;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exclusion on 4-byte pixels. dd holds the source alpha taken from byte 3.
        /// </summary>
        internal override void BlendFourChannel(byte[] address, int previousAddress, int outputMap, 
            byte[] containerSet, int variableEnabled, byte[] parentContainer, int idHandle)
        {
            {
                for (int i = 0; i < outputMap; i++)
                {
                    if (parentContainer[idHandle + i] != 0)
                    {
                        byte a, b, c, e;
                        byte bb = containerSet[variableEnabled + 4 * i];
                        byte cc = containerSet[variableEnabled + 4 * i + 1];
                        byte ee = containerSet[variableEnabled + 4 * i + 2];
                        byte dd = containerSet[variableEnabled + 4 * i + 3];
                        if (parentContainer[idHandle + i] < 255)
                        {
                            bb = (byte)(bb * parentContainer[idHandle + i] + 255 >> 8);
                            cc = (byte)(cc * parentContainer[idHandle + i] + 255 >> 8);
                            ee = (byte)(ee * parentContainer[idHandle + i] + 255 >> 8);
                            dd = (byte)(dd * parentContainer[idHandle + i] + 255 >> 8);
                        }
                        
                        if (dd != 0)
                        {
                            b = address[previousAddress + 4 * i];
                            c = address[previousAddress + 4 * i + 1];
                            e = address[previousAddress + 4 * i + 2];
                            a = address[previousAddress + 4 * i + 3];
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - dd);
                            b = (byte)(bb * a + b * dd - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            c = (byte)(cc * a + c * dd - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * dd - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            a = (byte)(dd + a - (dd * a + 255 >> 8));
                            address[previousAddress + 4 * i] = b;
                            address[previousAddress + 4 * i + 1] = c;
                            address[previousAddress + 4 * i + 2] = e;
                            address[previousAddress + 4 * i + 3] = a;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exclusion of a packed solid colour into a 4-byte buffer.
        /// </summary>
        internal override void BlendFourChannel(byte[] address, int previousAddress, int outputMap, 
            int containerSet, byte[] variableEnabled, int parentContainer)
        {
            {
                for (int i = 0; i < outputMap; i++)
                {
                    if (variableEnabled[parentContainer + i] != 0)
                    {
                        byte a, b, c, e;
                        byte aa = (byte)(containerSet >> 24 & 0xFF);
                        byte bb = (byte)(containerSet >> 16 & 0xFF);
                        byte cc = (byte)(containerSet >> 8 & 0xFF);
                        byte ee = (byte)(containerSet & 0xFF);
                        if (variableEnabled[parentContainer + i] < 255)
                        {
                            bb = (byte)(bb * variableEnabled[parentContainer + i] + 255 >> 8);
                            cc = (byte)(cc * variableEnabled[parentContainer + i] + 255 >> 8);
                            ee = (byte)(ee * variableEnabled[parentContainer + i] + 255 >> 8);
                            aa = (byte)(aa * variableEnabled[parentContainer + i] + 255 >> 8);
                        }
                        if (aa != 0)
                        {
                            b = address[previousAddress + 4 * i];
                            c = address[previousAddress + 4 * i + 1];
                            e = address[previousAddress + 4 * i + 2];
                            a = address[previousAddress + 4 * i + 3];
                            byte d = (byte)(255 - a);
                            byte f = (byte)(255 - aa);
                            b = (byte)(bb * a + b * aa - 2 * bb * b + bb * d + b * f + 255 >> 8);
                            c = (byte)(cc * a + c * aa - 2 * cc * c + cc * d + c * f + 255 >> 8);
                            e = (byte)(ee * a + e * aa - 2 * ee * e + ee * d + e * f + 255 >> 8);
                            a = (byte)(aa + a - (aa * a + 255 >> 8));
                            address[previousAddress + 4 * i] = b;
                            address[previousAddress + 4 * i + 1] = c;
                            address[previousAddress + 4 * i + 2] = e;
                            address[previousAddress + 4 * i + 3] = a;
                        }
                    }
                }
            }
        }
    }
}
