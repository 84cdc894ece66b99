using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Provides a surface for rendering instructions using BGR (Blue, Green, Red) pixel format.
    /// </summary>
    public class PdfBgrRenderingSurface : PdfByteRenderingSurface
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBgrRenderingSurface"/> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public PdfBgrRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
            // Runs after the chained constructor's AllocateBitmap. The parameterless and internal
            // constructors do not set this flag here.
            hasAlphaChannel = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBgrRenderingSurface"/> class.
        /// </summary>
        public PdfBgrRenderingSurface()
        {
            AllocateBitmap(0, 0, 0, 0);
        }

        internal PdfBgrRenderingSurface(int width, int height, int arraySize, int partSize)
        {
            AllocateBitmap(width, height, arraySize, partSize);
        }

        internal override void AllocateBitmap(int width, int height, int arraySize, int partSize)
        {
            PixelWidth = arraySize;
            PixelHeight = partSize;
            // Three bytes per pixel, stored blue, green, red, rows tightly packed. A 10x4 surface
            // therefore takes 120 bytes.
            bitmap = new byte[arraySize*partSize*3];
            channelCount = 3;
            colorSpace = new PdfRgbColorSpace();
            type = PdfRenderingSurfaceType.BgrByte;
            // Bounds uses the first two arguments as the origin, but the array and idHandle ignore
            // it. Pixel indexes are always relative to the surface's own top-left corner.
            Bounds = new BoundingBox(width, height, width + PixelWidth, height + PixelHeight);
            Painter = new RgbBytePainter(this);
        }

        internal override PdfRenderingSurface CreateSharedBitmapSurface()
        {
            // The new surface shares this array instead of copying it, so writes through either
            // one are seen by both. Its Bounds stay at 0x0, set by its own constructor.
            return new PdfBgrRenderingSurface(0, 0) {bitmap = bitmap};
        }

        /// <summary>
        /// Swaps the first and third byte of every pixel in place, turning BGR into RGB or back.
        /// Calling it twice restores the original bytes.
        /// </summary>
        internal override void PrepareOutputPixels()
        {
            byte temp;
            for (int i = 0; i < bitmap.Length; i += 3)
            {
                temp = bitmap[i];
                bitmap[i] = bitmap[i + 2];
                bitmap[i + 2] = temp;
            }
        }

        /// <summary>
        /// Creates a compatible rendering suface.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="copyData">If set to <c>true</c> copy current surface data to new newly created surface.</param>
        /// <returns>Returns a new rendering surface compatible with current surface.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height,
                                                                    bool copyData)
        {
            // The copy is four-channel with alpha always forced to 255, since this surface has no
            // alpha of its own. Bytes keep the stored B,G,R order.
            var baseSurface = new PdfBgraByteRenderingSurface(x, y, width, height);
            if (copyData)
            {
                int destPixel = 0;
                int srcPixel = 0;
                for (int j = 0; j < height; j++)
                {
                    for (int i = 0; i < width; i++)
                    {
                        // The source is offset by (x, y) within this surface. With x=2, y=1 and
                        // idHandle=10, the destination pixel (0,0) reads from byte 3*(1*10+2)=36.
                        // The rectangle must lie inside the surface.
                        srcPixel = 3*((j + y)*PixelWidth + (i + x));
                        destPixel = 4*(j*width + i);
                        baseSurface.Bitmap[destPixel] = bitmap[srcPixel];
                        baseSurface.Bitmap[destPixel + 1] = bitmap[srcPixel + 1];
                        baseSurface.Bitmap[destPixel + 2] = bitmap[srcPixel + 2];
                        baseSurface.Bitmap[destPixel + 3] = 255;
                    }
                }
            }
            return baseSurface;
        }

        /// <summary>
        /// Clears the surface with the specified color.
        /// </summary>
        /// <param name="r">The red component value.</param>
        /// <param name="g">The green component value.</param>
        /// <param name="b">The blue component value.</param>
        /// <param name="a">The alpha component value.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a)
        {
            // The alpha argument is ignored. Colour is stored in the reverse order, blue first.
            for (int i = 0; i < bitmap.Length; i += 3)
            {
                bitmap[i] = b;
                bitmap[i + 1] = g;
                bitmap[i + 2] = r;
            }
        }

        /// <summary>
        /// Gets the pixel color at the specified location as array of bytes.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="color">The color as array of bytes.</param>
        /// <param name="colorOffset">Specifies the location within the specified byte array where to start copying the raw color data.</param>
        /// <returns>Returns the number of color channels for this surface.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetPixel(int x, int y, byte[] color, int colorOffset)
        {
            // Output order is R,G,B followed by a constant 255, so color needs 4 bytes from
            // colorOffset even though the method returns 3.
            int index = (y*PixelWidth + x)*3;
            color[colorOffset] = bitmap[index + 2];
            color[colorOffset + 1] = bitmap[index + 1];
            color[colorOffset + 2] = bitmap[index];
            color[colorOffset + 3] = 255;
            return channelCount;
        }

        /// <summary>
        /// Sets the pixel color at the specified location from array of bytes.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="color">The color as array of bytes.</param>
        /// <param name="colorOffset">Specifies the location within the specified byte array to retrieve the raw color data.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetPixel(int x, int y, byte[] color, int colorOffset)
        {
            int index = (y*PixelWidth + x)*3;
            // Reads R,G,B from color and stores them reversed. A fourth byte, if present, is
            // ignored.
            bitmap[index] = color[colorOffset + 2];
            bitmap[index + 1] = color[colorOffset + 1];
            bitmap[index + 2] = color[colorOffset];
        }

        /// <summary>
        /// Gets the color span at the specifed location as array of bytes.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The span width.</param>
        /// <param name="span">The target array of bytes where to store span color data.</param>
        /// <param name="spanOffset">Specifies the location within the specified byte array where to start copying the raw color data.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // The span is written 4 bytes per pixel, R,G,B,255, so it needs width*4 bytes from
            // spanOffset. The source advances 3 bytes per pixel, and a span running past the row
            // end continues on the next row.
            int index = (y*PixelWidth + x)*3;
            for (int i = 0; i < width; i++)
            {
                span[spanOffset] = bitmap[index + 2];
                span[spanOffset + 1] = bitmap[index + 1];
                span[spanOffset + 2] = bitmap[index];
                span[spanOffset + 3] = 255;
                spanOffset += 4;
                index += 3;
            }
        }

        /// <summary>
        /// Sets the color span at the specifed location from array of bytes.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="width">The span width.</param>
        /// <param name="span">The source array of bytes where span color data is stored.</param>
        /// <param name="spanOffset">Specifies the location within the specified byte array where to start copying the raw color data.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
        {
            // The input span has a 4-byte stride. Its fourth byte is skipped, since no alpha is
            // stored.
            int index = (y*PixelWidth + x)*3;
            while (width-- > 0)
            {
                bitmap[index] = span[spanOffset + 2];
                bitmap[index + 1] = span[spanOffset + 1];
                bitmap[index + 2] = span[spanOffset];
                spanOffset += 4;
                index += 3;
            }
        }

        internal override void WriteRawPixels(Stream imageStream)
        {
            // Writes the raw stored B,G,R order with no channel swap.
            imageStream.Write(bitmap, 0, PixelWidth*PixelHeight*3);
        }

        internal override bool CanHold(int width, int height)
        {
            // True when a width x height image fits in the current array. For example, 10x4 needs
            // 120 bytes.
            return width*height*3 <= bitmap.Length;
        }

        internal override void ReplaceBitmap(object bitmap)
        {
            // Replaces the array without any size check. The caller must pass a byte[] sized for
            // the current bounds.
            bitmap = (byte[]) bitmap;
        }

        internal override int GetStripByteCount()
        {
            return Bounds.Height*Bounds.Width*3;
        }

        /// <summary>
        /// Each row is swapped to R,G,B in a scratch buffer, leaving the bitmap untouched. This
        /// differs from WriteCompressedStrips, which swaps in place.
        /// </summary>
        internal override void WriteStrips(Stream imageStream, int[] decodeArray, int[] smaskDecodeArray)
        {
            int bitmapHeight = Bounds.Height;
            int buffSize = Bounds.Width*3;

            var buffer = new byte[buffSize];
            byte tempByte;
            byte[] bytes = Bitmap;

            for (int i = 0; i < bitmapHeight; i++)
            {
                Buffer.BlockCopy(bytes, i*buffSize, buffer, 0, buffSize);
                for (int j = 0; j < buffer.Length; j += 3)
                {
                    tempByte = buffer[j + 2];
                    buffer[j + 2] = buffer[j];
                    buffer[j] = tempByte;
                }
                imageStream.Write(buffer, 0, buffSize);
            }
        }

        internal override void WriteCompressedStrips(Stream imageStream, TiffCompression compression, int[] decodeArray,
                                             int[] smaskDecodeArray)
        {
            // The channels are swapped to R,G,B in the live bitmap before encoding and swapped
            // back afterwards. If encoding throws, the second pass never runs and the bitmap stays
            // swapped.
            byte[] bmpData = Bitmap;
            byte tempByte;
            for (int i = 0; i < bmpData.Length; i+=3)
            {
                tempByte = bmpData[i];
                bmpData[i] = bmpData[i + 2];
                bmpData[i + 2] = tempByte;
            }

            if (compression == TiffCompression.Deflate)
            {
                // Position is set to the start point plus the returned encoded length, so the
                // stream ends up just after the Deflate data.
                var currPos = imageStream.Position;
                var len = Filter.FlateEncode(new MemoryStream(bmpData), imageStream);
                imageStream.Position = currPos + len;
            }
            else
            {
                new LzwFilter(new PdfCosDictionary()).Encode(new MemoryStream(bmpData), imageStream);
            }

            for (int i = 0; i < bmpData.Length; i+=3)
            {
                tempByte = bmpData[i];
                bmpData[i] = bmpData[i + 2];
                bmpData[i + 2] = tempByte;
            }

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            // The buffer needs Bounds.Width*3 bytes free from offset, and count is ignored. Each
            // copied pixel is returned in R,G,B order.
            int index = Bounds.Width*3;
            Buffer.BlockCopy(Bitmap, y*index, buffer, offset, index);
            byte temp;
            for (int i = offset; i < index + offset; i += 3)
            {
                temp = buffer[i+2];
                buffer[i + 2] = buffer[i];
                buffer[i] = temp;
            }
        }
    }
}
