/*
 * Holds a grayscale image with alpha as two bytes per pixel, gray at even indices and alpha at odd
 * ones, in one byte array. Colour inputs to Clear and SetColorForOpaquePixels are reduced to the
 * plain average of red, green and blue. Allocation attaches a GrayAlphaPainter to the surface.
 * FinishRendering does nothing, and WriteRawPixels writes the array exactly as stored.
 */
namespace Mivoza.Pdf.Render.NetStandard {
    using System;
    using System.ComponentModel;
    using Mivoza.Pdf.Rendering.Core;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering.RenderingSurfaces;
    using System.IO;

    /// <internalonly/>
    internal class PdfGrayAlphaRenderingSurface : PdfByteRenderingSurface {
        internal PdfGrayAlphaRenderingSurface(int width, int height)
            : this(0, 0, width, height) {
            // Only this constructor sets hasAlphaChannel; AllocateBitmap does not, so surfaces
            // built through the other constructors keep the field's prior value.
            this.hasAlphaChannel = true;
        }

        internal PdfGrayAlphaRenderingSurface() {
            this.AllocateBitmap(0, 0, 0, 0);
        }

        internal PdfGrayAlphaRenderingSurface(int x, int y, int width, int height) {
            this.AllocateBitmap(x, y, width, height);
        }

        internal override void AllocateBitmap(int x, int y, int width, int height) {
            PixelWidth = width;
            PixelHeight = height;
            bitmap = new byte[(width * height) * 2];
            this.channelCount = 2;
            this.colorSpace = new PdfGrayColorSpace();
            this.type = PdfRenderingSurfaceType.Gray8;
            this.Bounds = new BoundingBox(x, y, (x + this.PixelWidth), (y + this.PixelHeight));
            // Each allocation creates a new painter bound to this surface, replacing any earlier
            // one.
            this.Painter = new GrayAlphaPainter(this);
        }

        public override void SetColorForOpaquePixels(Int32 argb) {
            Byte red = (Byte)((argb >> 16) & 0xFF);
            Byte green = (Byte)((argb >> 8) & 0xFF);
            Byte blue = (Byte)(argb & 0xFF);
            // The alpha byte of argb is ignored. For 0xFF336699, (51 + 102 + 153) / 3 = 102.
            Byte luminosity = (Byte)((red + green + blue) / 3);

            var length = this.PixelWidth * this.PixelHeight * 2;
            for (var index = 0; index < length; index += 2) {
                // Only pixels with non-zero alpha take the new gray, and their alpha stays as it
                // was.
                if (this.bitmap[index + 1] != 0) {
                    this.bitmap[index] = luminosity;
                }
            }
        }

        internal override void FinishRendering() {
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData) {
            PdfGrayAlphaRenderingSurface result = new PdfGrayAlphaRenderingSurface(x, y, width, height);

            if (copyData) {
                for (int i = 0; i < height; i++) {
                    // Offsets are computed as in the other surfaces but multiplied by 2 bytes per
                    // pixel.
                    Array.Copy(this.bitmap, (((((y - this.Bounds.Y1) + i) * this.PixelWidth) + (x - this.Bounds.X1)) * 2), result.bitmap, i * width * 2, width * 2);
                }
            }

            return result;
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a) {
            byte luminosity = (byte)((r + g + b) / 3);

            var length = bitmap.Length;
            for (var index = 0; index < length; index += 2) {
                bitmap[index] = luminosity;
                // Every pixel gets the averaged gray and the given alpha unchanged.
                bitmap[index + 1] = a;
            }
        }

        internal override PdfRenderingSurface CreateSharedBitmapSurface() {
            // Shares the same byte array, so drawing through either surface changes both; the new
            // surface reports zero size.
            return new PdfGrayAlphaRenderingSurface(0, 0) {
                bitmap = this.bitmap
            };
        }

        internal override void WriteRawPixels(System.IO.Stream stream) {
            // Writes Width * Height * 2 bytes, covering both channels.
            stream.Write(this.bitmap, 0, PixelWidth * this.PixelHeight * 2);
        }

        internal override bool CanHold(int width, int height) {
            // Compares against the array's capacity, not the current size.
            return ((width * height * 2) <= this.bitmap.Length);
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void AdjustAlpha(byte alpha) {
            var length = bitmap.Length;
            for (var index = 0; index < length; index += 2) {
                // Scales stored alpha as (255 + old * alpha) >> 8: 255 and 255 stay 255, 200 and
                // 128 give 100, and an alpha of 0 clears every pixel's alpha.
                bitmap[index + 1] = (byte)((255 + (bitmap[index + 1] * alpha)) >> 8);
            }
        }
    }
}
