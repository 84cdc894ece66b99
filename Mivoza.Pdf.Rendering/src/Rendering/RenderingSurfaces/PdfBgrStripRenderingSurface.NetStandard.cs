/*
 * Keeps a three-byte-per-pixel strip bitmap and exchanges the first and third byte of each pixel
 * when rendering finishes or data is read out. FinishRendering swaps in place, while WriteStrips
 * and ReadProcessedImageLine swap a copy. WriteCompressedStrips swaps the live bitmap, encodes it,
 * then swaps it back, so the stored order is the same afterwards. The constructor chain sets type
 * and pixel size, allocates rows when no bitmap is given and attaches a three-byte painter.
 * CreateCompatibleSurface returns a four-byte RGBA surface rather than one of this type.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    public class PdfBgrStripRenderingSurface : PdfStripRenderingSurface<byte>
    {
        public PdfBgrStripRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        public PdfBgrStripRenderingSurface()
            : this(0, 0, 0, 0)
        {
        }


        internal PdfBgrStripRenderingSurface(int x, int y, int width, int height)
            : this(null, x, y, width, height)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal PdfBgrStripRenderingSurface(byte[][] bitmap, int x, int y, int width, int height)
            : base(bitmap, x, y, width, height)
        {
            // The type and pixel size are set before AllocateBitmap so the base allocation can size
            // each row as width * pixelSize.
            this.type = PdfRenderingSurfaceType.BgrByte;
            this.pixelSize = 3;

            if (bitmap == null)
            { 
            AllocateBitmap(x, y, width, height);
            }

            // There is no alpha channel, so Clear ignores its alpha argument and
            // CreateCompatibleSurface fills alpha with 255.
            this.hasAlphaChannel = false;
            this.channelCount = 3;
            this.Painter = new ThreeByteStripPainter(this);
        }

        internal override void AllocateBitmap(int x, int y, int width, int height)
        {
            base.AllocateBitmap(x, y, width, height);
        }

        

        #region Methods

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // Bytes are written as r, g, b in storage order, and the a argument has no effect on
            // this surface.
            foreach (byte[] imageRect in this.Bitmap)
            { 
                 for (int i = 0; i < imageRect.Length; i = i + 3)
                 {
                     imageRect[i] = r;
                     imageRect[i + 1] = g;
                     imageRect[i + 2] = b;
                 }
            }
        }

        internal override void FinishRendering()
        {
            byte temp;

            foreach (byte[] imageRect in this.Bitmap)
            {
             // Exchanges bytes 0 and 2 of every pixel in every row, and running it twice restores
             // the original order.
             for (int i = 0; i < imageRect.Length; i = i + 3)
             {
                 temp = imageRect[i + 2];
                 imageRect[i + 2] = imageRect[i];
                 imageRect[i] = temp;
             }
            }
        } 

        internal override bool CanHold(int width, int height)
        {
            byte[][] bmp = this.Bitmap;

            // Bitmap is byte[height][width * bpp]
            return (bmp.Length >= height &&
                    bmp[0].Length >= (width * this.pixelSize));
        }
        

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
        {
            // The returned surface stores four bytes per pixel, so each source pixel's three bytes
            // are copied unchanged and a fourth byte of 255 is appended.
            PdfRgbaStripRenderingSurface<byte> rSurface = new PdfRgbaStripRenderingSurface<byte>(x, y, width, height);

            if (copyData)
            {
                int temp_index_d = 0;
                int temp_index_s = 0;
                byte[][] s_bitmap = this.Bitmap;
                byte[][] d_bitmap = rSurface.Bitmap;

                for (int iy = 0; iy < height; iy++)
                {
                    for (int ix = 0; ix < width; ix++)
                    {
                        // The source column is 3*(ix+x) and the source row is iy+y, taken directly
                        // from the x and y arguments, e.g. x=2 and ix=1 read bytes 9 to 11.
                        temp_index_s = (3/*pixelSize*/ * (ix + x));
                        temp_index_d = 4/*pixelSize*/ * ix;
                        d_bitmap[iy][temp_index_d] = s_bitmap[iy + y][temp_index_s];
                        d_bitmap[iy][temp_index_d + 1] = s_bitmap[iy + y][temp_index_s + 1];
                        d_bitmap[iy][temp_index_d + 2] = s_bitmap[iy + y][temp_index_s + 2];
                        d_bitmap[iy][temp_index_d + 3] = 255;
                    }
                }
            }

            return rSurface;
        }

        internal override void WriteStrips(Stream stream, int[] stripOffsets, int[] stripByteCounts)
        {
            // Each row becomes one strip of PixelWidth*3 bytes. A scratch row is reused so the
            // bitmap itself is never swapped here.
            int rowSize = this.PixelWidth * 3;
            byte temp;
            byte[] imageRectStart = new byte[rowSize];
            byte[][] bmp = this.Bitmap;

            for (int iy = 0; iy < this.PixelHeight; iy++)
            {
                System.Buffer.BlockCopy(bmp[iy], 0, imageRectStart, 0, rowSize);

                for (int i = 0; i < imageRectStart.Length; i = i + 3)
                {
                    temp = imageRectStart[i + 2];
                    imageRectStart[i + 2] = imageRectStart[i];
                    imageRectStart[i] = temp;
                }

                // The offset is recorded before writing, so stripOffsets and stripByteCounts need
                // at least PixelHeight entries.
                stripOffsets[iy] = (int)stream.Position;
                stream.Write(imageRectStart, 0, rowSize);
                stripByteCounts[iy] = rowSize;
            }
        }

        internal override void WriteCompressedStrips(System.IO.Stream stream, TiffCompression compression, int[] stripOffsets, int[] stripByteCounts)
        {
            int width_a = (this.Bounds.Width) * 3;
            int height_a = this.Bounds.Height;
            byte[][] bmp = this.Bitmap;
            byte temp;

            // Swaps in place before encoding so the encoded rows carry the swapped order, and the
            // final loop undoes it. Row width comes from Bounds.Width*3.
            for (int iy = 0; iy < height_a; iy++)
            {
                for (int ix = 0; ix < width_a; ix = ix + 3)
                {
                    temp = bmp[iy][ix];
                    bmp[iy][ix] = bmp[iy][ix + 2];
                    bmp[iy][ix + 2] = temp;
                }
            }

            // Deflate is handled here, and every other compression value falls through to LZW.
            if (compression == TiffCompression.Deflate)
            {
                long size_row;
                for (int iy = 0; iy < height_a; iy++)
                {
                    stripOffsets[iy] = (int)stream.Position;
                    size_row = Filter.FlateEncode(new MemoryStream(bmp[iy]), stream);

                    // The stream position is set from the size FlateEncode returns, so the next
                    // strip starts right after this one.
                    stream.Position = stripOffsets[iy] + size_row;
                    stripByteCounts[iy] = (int)(size_row);
                }
            }
            else
            {
                for (int iy = 0; iy < height_a; iy++)
                {
                    stripOffsets[iy] = (int)stream.Position;
                    MemoryStream ms = new MemoryStream(bmp[iy]);
                    (new LzwFilter(new PdfCosDictionary())).Encode(ms, stream);
                    // The LZW strip size is measured from how far the stream advanced.
                    stripByteCounts[iy] = (int)(stream.Position - stripOffsets[iy]);
                }
            }

            for (int iy = 0; iy < height_a; iy++)
            {
                for (int ix = 0; ix < width_a; ix = ix + 3)
                {
                    temp = bmp[iy][ix];
                    bmp[iy][ix] = bmp[iy][ix + 2];
                    bmp[iy][ix + 2] = temp;
                }
            }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            // Copies Bounds.Width*3 bytes into buffer at offset, then swaps within that copy,
            // leaving the bitmap untouched.
            int size = this.Bounds.Width * 3;

            System.Buffer.BlockCopy(this.Bitmap[y], 0, buffer, offset, size);

            byte temp;

            for (int i = offset; i < size + offset; i += 3)
            {
                temp = buffer[i + 2];
                buffer[i + 2] = buffer[i];
                buffer[i] = temp;
            }
        }
        #endregion
    }
}
