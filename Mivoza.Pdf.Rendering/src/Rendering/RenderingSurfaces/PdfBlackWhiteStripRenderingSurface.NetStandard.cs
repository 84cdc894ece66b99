/*
 * Stores a one-bit-per-pixel bitmap, packing eight pixels into each byte so a row holds
 * (width+7)/8 bytes. It does its own AllocateBitmap, which also sets bounds, a gray color space
 * and a Floyd-Steinberg dithering filter as the default binarization filter. Sizing, clearing, raw
 * writing and line reading all use the same packed row size. WriteStrips CCITT-encodes each row as
 * its own strip. No painter is attached in the constructor.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Imaging;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfBlackWhiteStripRenderingSurface : PdfStripRenderingSurface<byte>
    {
        #region Constructor

        /// <summary>
        /// AllocateBitmap sets this to a dithering filter, and the constructor calls that method
        /// only when no bitmap is supplied. The setter refuses null.
        /// </summary>
        private PdfBinarizationFilter binarizationFilter;

        public PdfBlackWhiteStripRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        { }

        public PdfBlackWhiteStripRenderingSurface()
            : this(0, 0, 0, 0)
        { }

        internal PdfBlackWhiteStripRenderingSurface(int x, int y, int width, int height)
            : this(null, x, y, width, height)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal PdfBlackWhiteStripRenderingSurface(byte[][] bitmap, int x, int y, int width, int height)
            : base(bitmap, x, y, width, height)
        {
            this.type = PdfRenderingSurfaceType.BlackWhite;
            pixelSize = 1;

            if (bitmap == null)
            {
            AllocateBitmap(x, y, width, height);
            }
            
            hasAlphaChannel = false;
            this.channelCount = 1;
        }

        #endregion
        #region Properties

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal override long BitmapSize
        {
            // Gives the packed size, e.g. width 10 and height 3 give ((10+7)/8)*3 = 6 bytes.
            get { return ((this.Bounds.Width + 7)/8)*this.Bounds.Height; }
        }

        /// <seealso cref="T:Mivoza.Pdf.Rendering.Imaging.PdfBinarizationFilter"/>
        public PdfBinarizationFilter BinarizationFilter
        {
            get
            {
                return binarizationFilter;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("BinarizationFilter");
                }

                binarizationFilter = value;
            }
        }
        #endregion

        #region Methods

		/// <summary>
		/// Rows are allocated here rather than through the base class, e.g. width 10 gives 2 bytes
		/// per row with 6 spare bits. Bounds span x to x+width and y to y+height.
		/// </summary>
		internal override void AllocateBitmap (int x, int y, int width, int height)
        {
            this.hasAlphaChannel = false;
            this.binarizationFilter = new PdfFloydSteinbergDitheringFilter();
            this.PixelWidth = width;
            this.PixelHeight = height;
            int rowSize = ((width + 7) / 8);
            // Each byte contains 8 bit pixels
            byte[][] bits = new byte[height][];

            for (int i = 0; i < height; i++)
            {
                bits[i] = new byte[rowSize];
            }

            this.bitmap = bits;
            this.channelCount = 1;
            this.colorSpace = new PdfGrayColorSpace();
            type = PdfRenderingSurfaceType.BlackWhite;
            this.Bounds = new BoundingBox(x, y, x + this.PixelWidth, y + this.PixelHeight);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // Any nonzero component turns every bit on (255), and only pure black clears them,
            // while alpha is ignored. With pixelSize 1 the loop touches every packed byte.
            byte color = (byte)(r == 0 && b == 0 && g == 0 ? 0 : 255);

            // Bitmap is byte[height][(width + 7) / 8]
            foreach (byte[] imageRect in this.Bitmap)
            {
                for (int i = 0; i < imageRect.Length; i += pixelSize)
                {
                    imageRect[i] = color;
                }
            }
        }

        internal override bool CanHold(int width, int height)
        {
            // Compares packed byte counts, e.g. a requested width of 17 needs 3 bytes per row.
            // Only row 0 is measured.
            byte[][] bmp = this.Bitmap;
            // The row size is derived from the requested width argument.
            int rowSize = ((width + 7) / 8);

            // Bitmap is byte[height][(width + 7) / 8]
            return (bmp.Length >= height && bmp[0].Length >= rowSize);
        }

        #endregion
        #region Code

        internal override void WriteRawPixels(Stream stream)
        {
           byte[][] bmp = this.Bitmap;
           // Writes the packed rows back to back, each padded only by its own spare bits.
           int rowSize = ((this.PixelWidth + 7) / 8);
           for (int i = 0; i < this.PixelHeight; i++)
           {
                stream.Write(bmp[i], 0, rowSize);
           }
        }

        
		internal override SurfaceStream GetSurfaceStream ()
		{
			return new BlackWhiteStripSurfaceStream(this);
		}
		
        internal override void WriteStrips(System.IO.Stream stream, int[] stripOffsets, int[] stripByteCounts)
        {
            // Writes one strip per row, encoding each row with CcittEncoder as a one-row image of
            // PixelWidth pixels. The offset is taken before the encoded block is written.
            byte[][] bmp = this.Bitmap;
            for (int iy = 0; iy < PixelHeight; iy++)
            {
                stripOffsets[iy] = (int)stream.Position;

                MemoryStream ms = new MemoryStream(bmp[iy]);

                PdfBlockStream temp = new CcittEncoder(this.PixelWidth, 1, ms, true).Encode() as PdfBlockStream;

                stripByteCounts[iy] = (int)temp.Length;
                temp.WriteTo(stream);
            }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            int size = (this.Bounds.Width + 7) / 8;

            // Copies the packed row of (Bounds.Width+7)/8 bytes as it is.
            System.Buffer.BlockCopy(this.Bitmap[y], 0, buffer, offset, size);
        }
        #endregion
    }
}
