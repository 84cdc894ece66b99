using System;
using System.ComponentModel;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Represents rendering surface of type BGRA byte.
    /// </summary>
    public class PdfByteRenderingSurface : PdfRenderingSurface
    {
        /// <summary>
        /// Underlying byte array.
        /// </summary>
        protected byte[]                bitmap;

        internal PdfByteRenderingSurface()
        {
            Painter                 = new FourBytePainter(this);
        }

        /// <summary>
        /// Gets rendering surface as one dimensional byte array.
        /// </summary>
        public byte[]                   Bitmap 
        { 
            get 
            {
                return                      bitmap;
            }
        }
        /// <summary>
        /// Set color for opaque pixels.
        /// </summary>
        /// <param name="argb">The color information.</param>
        public override void SetColorForOpaquePixels(int argb)
        {
            // Only the red, green and blue bytes of argb are used; its alpha is ignored.
            var tcolor        = new byte[] { (byte)(argb >> 16 & 0xff), (byte)(argb >> 8 & 0xff), (byte)(argb & 0xff)};
            // Four bytes per pixel, with byte 3 of each pixel holding alpha. Pixels with alpha 0
            // are left unchanged.
            for (var xy = 0; xy < PixelWidth * PixelHeight * 4; xy += 4)
            {
                if (bitmap[xy + 3] != 0)
                {                   
                    System.Buffer.BlockCopy(tcolor, 0, bitmap, xy, 3);
                }
            }
        }

        /// <summary>
        /// Adjust the alpha channel of the bitmap. Do not use.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void AdjustAlpha(byte alpha)
        {
            for (int i = 0; i < bitmap.Length; i += 4)
            {
                // (255 + a * alpha) >> 8 approximates a * alpha / 255. For example, a 255 with
                // alpha 128 gives 128, and a 0 stays 0. Colour bytes are not changed.
                bitmap[i + 3] = (byte)((0xff + bitmap[i + 3] * alpha) >> 8);
            }
        }
        internal override void FinishRendering()
        {
            PrepareOutputPixels();
        }

        /// <summary>
        /// Hook run by FinishRendering; empty here.
        /// </summary>
        internal virtual void PrepareOutputPixels()
        {
        }
    }
}
