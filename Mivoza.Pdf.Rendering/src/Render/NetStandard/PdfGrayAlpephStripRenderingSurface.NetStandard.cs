/*
 * Holds a gray-plus-alpha strip bitmap in which each row stores a gray byte and an alpha byte for
 * every pixel, two bytes per pixel. The constructors chain down to one that sets type and pixel
 * size, allocates rows when no bitmap is supplied, then marks the alpha channel and attaches a
 * painter bound to this surface. Clear, SetColorForOpaquePixels and AdjustAlpha walk every row in
 * steps of two bytes. They change gray and alpha, gray only where alpha is nonzero, or alpha
 * alone. CreateCompatibleSurface builds another surface of the same kind and can copy a region
 * addressed relative to this surface's Bounds.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
namespace Mivoza.Pdf.Render.NetStandard
{
    /// <exclude />
    internal class PdfGrayAlphaStripRenderingSurface : PdfStripRenderingSurface<byte>
    {
        #region Constructor

        internal PdfGrayAlphaStripRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        internal PdfGrayAlphaStripRenderingSurface()
            : this(0, 0, 0, 0)
        {
        }

        internal PdfGrayAlphaStripRenderingSurface(int x, int y, int width, int height)
            : this(null, x, y, width, height)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal PdfGrayAlphaStripRenderingSurface(byte[][] bitmap, int x, int y, int width, int height)
            : base(bitmap, x, y, width, height)
        {
            // The loops below step by a pixelSize of 2, with gray at even offsets and alpha at odd
            // offsets.
            this.type = PdfRenderingSurfaceType.Gray8;
            this.pixelSize = 2;

            if (bitmap == null)
            { 
            AllocateBitmap(x, y, width, height);
            }

            this.hasAlphaChannel = true;
            this.channelCount = 1;
            this.Painter = new GrayAlphaStripPainter(this);
        }

        #endregion
        #region Methods

        internal override void AllocateBitmap (int x, int y, int width, int height)
        {
            base.AllocateBitmap(x, y, width, height);
        }
        

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // The color becomes the integer mean of the three components, e.g. r=255, g=0, b=0
            // gives 85, while alpha is stored as given.
            byte color = (byte)((r + g + b) / 3);

            // Bitmap is byte[height][width * 2]
            foreach (byte[] imageRect in this.Bitmap)
            { 
                for (int i = 0; i < imageRect.Length; i += pixelSize)
                {
                    imageRect[i] = color;
                    imageRect[i + 1] = a;
                }
            }
        }

        public override void SetColorForOpaquePixels(int argb)
        {
            // The alpha bits of argb are ignored and only red, green and blue are averaged, e.g.
            // 0xFF336699 gives (51+102+153)/3 = 102.
            byte red = (byte)((argb >> 16) & 0xFF);
            byte g = (byte)((argb >> 8) & 0xFF);
            byte b = (byte)(argb & 0xFF);
            byte color = (byte)((red + g + b) / 3);

            // Bitmap is byte[height][width * 2]
            foreach (byte[] imageRect in this.Bitmap)
            {
                for (int i = 0; i < imageRect.Length; i += pixelSize)
                {
                    if (imageRect[i + 1] != 0) // opaque pixel
                    {
                        // Pixels whose alpha is 0 keep their old gray byte.
                        imageRect[i] = color;
                    }
                }
            }
        }

       
        internal override void FinishRendering()
        {
        }

        internal override bool CanHold(int width, int height)
        {
            // Only the first row's length is measured, so all rows are taken to have equal length,
            // and width is scaled by pixelSize to compare in bytes.
            byte[][] bmp = this.Bitmap;

            // Bitmap is byte[height][width * 2]
            return (bmp.Length >= height &&
                    bmp[0].Length >= (width * this.pixelSize));
        }
        

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            PdfGrayAlphaStripRenderingSurface createSurface = new PdfGrayAlphaStripRenderingSurface(x, y, width, height);

            if (copyData)
            {
                byte[][] s_bitmap = this.Bitmap;
                byte[][] d_bitmap = createSurface.Bitmap;
                // Bitmap is byte[height][width * 2]
                for (int iy = 0; iy < height; iy++)
                {
                   // The source row and byte offset are relative to this surface's Bounds, e.g.
                   // Bounds.X1=10 and x=14 start the copy at byte 8. Copying width*2 bytes carries
                   // both gray and alpha.
                   System.Array.Copy(s_bitmap[y - this.Bounds.Y1 + iy], (x - this.Bounds.X1) * 2, d_bitmap[iy], 0, width * 2);
                }
            }

            return createSurface;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void AdjustAlpha(byte alpha)
        {
            // Bitmap is byte[height][width * 2]
            foreach (byte[] imageRect in this.Bitmap)
            {
                for (int i = 0; i < imageRect.Length; i += 2)
                {
                    // Scales stored alpha by about alpha/255 using a shift instead of a division,
                    // e.g. 255 with alpha 128 gives (255+32640)>>8 = 128. A stored 0 stays 0, and
                    // gray bytes are untouched.
                    imageRect[i + 1] = (byte)((255 + imageRect[i + 1] * alpha) >> 8);
                }
            }
        }

        #endregion
    }
}
