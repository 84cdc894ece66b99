using System.ComponentModel;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Represents rendering surface of type ARGB int.
    /// </summary>
    public class PdfIntRenderingSurface : PdfRenderingSurface
    {
        /// <summary>
        /// Underlying int array.
        /// </summary>
        protected int[]                        bitmap;
        internal PdfIntRenderingSurface()
        {
            Painter                     = new IntPainter(this);
        }

        /// <summary>
        /// Gets rendering surface as one dimensional int array.
        /// </summary>
        public int[]                            Bitmap 
        { 
            get 
            {
                return                          bitmap;
            }
        }

        /// <summary>
        /// Set color for opaque pixels.
        /// </summary>
        /// <param name="argb">The color information.</param>
        public override void SetColorForOpaquePixels(int argb)
        {           
            for (var xy = 0; xy < PixelWidth * PixelHeight; xy++)
            {
                // The top byte is alpha, so fully transparent pixels are skipped.
                if ((bitmap[xy] & 0xff000000) != 0)
                {
                    // Keeps the pixel's alpha and takes only the low 24 colour bits of argb.
                    bitmap[xy] = (int)((bitmap[xy] & 0xff000000) + (argb & 0xffffff));
                }
            }
        }

        /// <summary>
        /// Adjust the alpha channel of the bitmap. Do not use.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void AdjustAlpha(byte alpha)
        {
            var a               = (byte)0;
            for (int i = 0; i < bitmap.Length; i++)
            {
                a               = (byte)(bitmap[i] >> 24);
                // (255 + a * alpha) >> 8 approximates a * alpha / 255. For example, 255 with alpha
                // 128 gives 128, and 0 stays 0.
                a               = (byte)((0xff + a * alpha) >> 8);
                // Alpha values of 128 and above set the sign bit, so such pixels are stored as
                // negative ints.
                bitmap[i]       = ((a << 24) + (bitmap[i] & 0xffffff));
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
