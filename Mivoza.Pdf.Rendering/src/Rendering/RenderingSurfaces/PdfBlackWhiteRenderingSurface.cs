using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Imaging;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>
    /// Provides a surface for rendering black and white instructions.
    /// This rendering surface uses one channel (Gray) for storing color data, but it samples
    /// fitst using a <see cref="PdfBinarizationFilter"/> and only stores black or white pixels.
    /// Since there are only two states for any given pixel, the memory footprint is 8 times smaller compared to any gray sampled color space.
    /// </summary>
    public class PdfBlackWhiteRenderingSurface : PdfByteRenderingSurface
    {
        /// <summary>
        /// Replaced by a new Floyd-Steinberg filter every time AllocateBitmap runs, so a filter set
        /// before a resize does not survive it.
        /// </summary>
        private PdfBinarizationFilter _binarizationFilter;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBlackWhiteRenderingSurface"/> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public PdfBlackWhiteRenderingSurface(int width, int height)
            : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfBlackWhiteRenderingSurface"/> class.
        /// </summary>
        public PdfBlackWhiteRenderingSurface()
        {
            AllocateBitmap(0, 0, 0, 0);
        }

        internal PdfBlackWhiteRenderingSurface(int width, int height, int arraySize, int partSize)
        {
            AllocateBitmap(width, height, arraySize, partSize);
        }

        internal override long BitmapSize
        {
            // One bit per pixel, with each row padded to a whole byte. Width 10 and height 5 give
            // 2*5=10 bytes.
            get { return ((Bounds.Width + 7)/8)*Bounds.Height; }
        }

        /// <summary>
        /// Gets or sets the binarization filter.
        /// </summary>
        /// <value>The binarization filter.</value>
        /// <exception cref="System.ArgumentNullException">The value can not be null.</exception>
        public PdfBinarizationFilter BinarizationFilter
        {
            get { return _binarizationFilter; }
            set
            {
                // Null is rejected so that code reading the filter always gets an instance.
                if (value == null)
                {
                    throw new ArgumentNullException("BinarizationFilter");
                }
                _binarizationFilter = value;
            }
        }

        internal override void AllocateBitmap(int width, int height, int arraySize, int partSize)
        {
            hasAlphaChannel = false;
            _binarizationFilter = new PdfFloydSteinbergDitheringFilter();
            PixelWidth = arraySize;
            PixelHeight = partSize;
            // Rows are packed 8 pixels per byte and rounded up, the same size BitmapSize reports.
            bitmap = new byte[((arraySize + 7)/8)*partSize];
            channelCount = 1;
            colorSpace = new PdfGrayColorSpace();
            type = PdfRenderingSurfaceType.BlackWhite;
            Bounds = new BoundingBox(width, height, width + PixelWidth, height + PixelHeight);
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
            // Always returns a new 2-channel surface, whatever copyData is. No pixels are copied
            // from this surface.
            return new NChannelRenderingSurface(x, y, width, height, 2);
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
            // Only pure black (r, g and b all 0) clears to 0 bits; any other colour sets every
            // bit. Alpha is ignored.
            var value = (byte) ((r == 0 && b == 0 && g == 0) ? 0 : 255);
            for (int i = 0; i < bitmap.Length; i++)
            {
                bitmap[i] = value;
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
            return 0;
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
        }

        internal override void WriteRawPixels(Stream imageStream)
        {
            // Writes the packed 1-bit rows, including the padding bits at the end of each row.
            imageStream.Write(bitmap, 0, bitmap.Length);
        }

        internal override SurfaceStream GetSurfaceStream()
        {
            return new BlackWhiteSurfaceStream(this);
        }

        internal override bool CanHold(int width, int height)
        {
            // Uses the same padded row size as the allocation. A 10x5 image needs 10 bytes.
            return ((width + 7)/8)*height <= bitmap.Length;
        }

        internal override void ReplaceBitmap(object bitmap)
        {
            // Takes the array as is. It must hold the packed 1-bit rows for the current bounds.
            bitmap = (byte[]) bitmap;
        }

        internal override int GetStripByteCount()
        {
            return 0;
        }

        internal override void WriteStrips(Stream imageStream, int[] decodeArray, int[] smaskDecodeArray)
        {
            var stream = new MemoryStream(Bitmap);
            // The packed rows are CCITT-encoded using the surface's width and height. The decode
            // arrays are not used.
            new CcittEncoder(Bounds.Width, Bounds.Height, stream, true).Encode().WriteTo(imageStream);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            // Copies one packed row of (Bounds.Width+7)/8 bytes, still 8 pixels per byte. The bits
            // are not expanded and count is ignored.
            int len = (Bounds.Width + 7)/8;
            Buffer.BlockCopy(Bitmap, y*len, buffer, offset, len);
        }
    }
}
