/*
 * Stores a one-byte-per-pixel gray image and uses it both as a rendering target and as a soft
 * mask. AllocateBitmap sets the buffer, Bounds and painter together. All other methods read the
 * buffer as rows of Bounds.Width bytes, measured from Bounds.X1 and Bounds.Y1 in device
 * coordinates. The mask operations build new surfaces in that same layout and treat values
 * multiplicatively: 0 forces the result to 0, and 255 leaves the other value unchanged. Extract
 * and Expand return this very instance when the requested bounds equal the current ones. The TIFF
 * members write the whole buffer as one block, either uncompressed, Deflate-encoded or
 * LZW-encoded.
 */
namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
    using System;
    using Mivoza.Pdf.Render.NetStandard;
    using System.IO;
    using Mivoza.Pdf.Rendering.Core;
    using System.ComponentModel;
    using Mivoza.Pdf.Graphics;
    using System.Collections.Generic;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Filters;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.PdfFunctions;
    using Mivoza.Pdf.Imaging.Tiff;
    using Mivoza.Pdf.Content;

    /// <summary>
    /// 8-bit per pixel gray rendering surface.
    /// </summary>
    public class PdfGray8RenderingSurface : PdfByteRenderingSurface, IMaskRenderingSurface {
        /// <summary> 
        /// Default contructor.
        /// </summary>
        public PdfGray8RenderingSurface() {
            // Starts with an empty 0 by 0 buffer at the origin; SetSize or EnlargeToInclude can
            // replace it later with a real one.
            this.AllocateBitmap(0, 0, 0, 0);
        }

        /// <summary> 
        /// Create instance of <see cref="PdfGray8RenderingSurface"/> and set its <see cref="Width"/> and <see cref="Height"/>.
        /// </summary>
        public PdfGray8RenderingSurface(int width, int height) : this(0, 0, width, height) {
            // The chained internal constructor allocates at origin 0,0; only this public path also
            // sets hasAlphaChannel explicitly.
            this.hasAlphaChannel = false;
        }

        internal PdfGray8RenderingSurface(int x, int y, int width, int height) {
            this.AllocateBitmap(x, y, width, height);
        }

        /// <summary>
        /// Replaces the buffer with width * height zero bytes and resets type, channel count, color
        /// space, Bounds and painter to match, so it also serves to resize an existing surface.
        /// Bounds run from (x, y) to (x + width, y + height).
        /// </summary>
        internal override void AllocateBitmap(int x, int y, int width, int height) {
            PixelWidth = width;
            PixelHeight = height;
            bitmap = new byte[width * height];
            this.channelCount = 1;
            this.colorSpace = new PdfGrayColorSpace();
            this.type = PdfRenderingSurfaceType.Gray8;
            this.Bounds = new BoundingBox(x, y, (x + this.PixelWidth), (y + this.PixelHeight));
            this.Painter = new Gray8Painter(this);
        }

        internal override void FinishRendering() {
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData) {
            // The compatible surface is gray plus alpha, two bytes per pixel: a copied pixel keeps
            // its gray value at the even byte and gets alpha 255 at the odd byte.
            PdfGrayAlphaRenderingSurface result = new PdfGrayAlphaRenderingSurface(x, y, width, height);

            if (copyData) {
                byte[] resultBitmap = result.Bitmap;

                for (int i = 0; i < height; i++) {
                    for (int j = 0; j < width; j++) {
                        // The source index is relative to this surface's Bounds, so the requested
                        // rectangle must lie inside them. For Bounds starting at (10, 20) with
                        // width 100 and a request at x = 15, y = 22, pixel i = 0, j = 0 reads
                        // index 2 * 100 + 5 = 205.
                        resultBitmap[(2 * ((i * width) + j))] = this.bitmap[(((y - this.Bounds.Y1) + i) * PixelWidth) + (x - this.Bounds.X1) + j];
                        resultBitmap[(2 * ((i * width) + j)) + 1] = 255;
                    }
                }
            }

            return result;
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Clear(byte r, byte g, byte b, byte a) {
            // The gray value is the plain integer average of red, green and blue, and alpha is not
            // used; r = 255, g = 0, b = 0 gives 85. The sum is computed as int, so 255 * 3 cannot
            // wrap.
            byte luminosity = (byte)((r + g + b) / 3);
            var length = bitmap.Length;
            for (var index = 0; index < length; index++) {
                bitmap[index] = luminosity;
            }
        }

        internal override bool CanHold(int width, int height) {
            // Compares only the total pixel count, so a 10 by 40 request fits a buffer allocated
            // as 20 by 20.
            return (this.bitmap.Length >= (width * height));
        }

        internal override PdfRenderingSurface CreateSharedBitmapSurface() {
            // Builds an empty 0 by 0 surface and swaps in this buffer, so both surfaces write to
            // the same pixels; ShallowClone then copies Bounds and sizes onto it.
            return new PdfGray8RenderingSurface(0, 0) {
                bitmap = this.bitmap
            };
        }

        internal override void WriteRawPixels(System.IO.Stream stream) {
            // Writes PixelWidth * PixelHeight bytes, one per pixel, row after row with no padding.
            stream.Write(this.bitmap, 0, (PixelWidth* this.PixelHeight));
        }

        #region IMaskRenderingSurface Members

        public object MaskBitmap {
            get {
                return this.bitmap;
            }
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox MaskBounds {
            get {
                return this.Bounds;
            }
        }

        public IMaskRenderingSurface Extract(BoundingBox extractBounds) {
            // Identical bounds return this same instance rather than a copy, so later writes to
            // the result also change this mask.
            if (extractBounds.X1 == this.Bounds.X1) {
                if (extractBounds.Y1 == this.Bounds.Y1) {
                    if (extractBounds.X2 == this.Bounds.X2) {
                        if (extractBounds.Y2 == this.Bounds.Y2) {
                            return this;
                        }
                    }
                }
            }
            // Otherwise extractBounds must lie inside Bounds, and each row is copied using this
            // mask's width as the source stride.
            PdfGray8RenderingSurface result = new PdfGray8RenderingSurface(extractBounds.Width, extractBounds.Height);
            result.Bounds = extractBounds;
            var height = extractBounds.Height;
            var width = extractBounds.Width;
            var resOffset = extractBounds.Y1 - this.Bounds.Y1;
            for (var y = 0; y < height; y++) {
                // With Bounds from (10, 20) at width 100 and extractBounds from (30, 40), row 0
                // starts at source index 20 * 100 + 20 = 2020.
                Buffer.BlockCopy(this.bitmap, ((y + resOffset) * this.Bounds.Width) + (extractBounds.X1 - this.Bounds.X1), result.bitmap, y * width,width);
            }

            return result;
        }

        public IMaskRenderingSurface Expand(BoundingBox expandBounds) {
            // As in Extract, equal bounds return this instance itself.
            if (expandBounds.X1 == this.Bounds.X1) {
                if (expandBounds.Y1 == this.Bounds.Y1) {
                    if (expandBounds.X2 == this.Bounds.X2) {
                        if (expandBounds.Y2 == this.Bounds.Y2) {
                            return this;
                        }
                    }
                }
            }

            PdfGray8RenderingSurface result = new PdfGray8RenderingSurface(expandBounds.Width, expandBounds.Height);
            result.Bounds = expandBounds;
            // Everything outside the old bounds is set to 255, the value that leaves another mask
            // unchanged when the two are merged.
            var length = result.bitmap.Length;
            for (var index = 0; index < length; index++) {
                result.bitmap[index] = 255;
            }

            int width = this.Bounds.Width, height = this.Bounds.Height, targetOffset;
            for (int currentRow = 0; currentRow < height; currentRow++) {
                // expandBounds must contain Bounds. Example: Bounds at (10, 20) with width 100
                // inside expandBounds at (0, 0) with width 200 puts row 0 at 20 * 200 + 10 = 4010,
                // and each later row 200 further on.
                targetOffset = ((this.Bounds.Y1 - result.Bounds.Y1) * result.PixelWidth) + (this.Bounds.X1 - result.Bounds.X1) + currentRow * result.PixelWidth;
                Buffer.BlockCopy(this.bitmap, currentRow * width, result.Bitmap, targetOffset, width);
            }

            return result;
        }

        public IMaskRenderingSurface Merge(IMaskRenderingSurface topMask, BoundingBox mergeBounds) {
            PdfGray8RenderingSurface result = new PdfGray8RenderingSurface(this.Bounds.Width, this.Bounds.Height);
            result.Bounds = this.Bounds;
            // Works on a copy so that the three-argument Merge can write into it without changing
            // this mask; pixels outside mergeBounds keep this mask's values.
            Buffer.BlockCopy(this.bitmap, 0, result.bitmap, 0, result.bitmap.Length);
            return ((IMaskRenderingSurface)this).Merge(topMask, result, mergeBounds);
        }

        /// <summary>
        /// Combines this mask and topMask over mergeBounds and writes the result into mergedMask.
        /// mergedMask is indexed with this mask's Bounds and width, so it must share that layout.
        /// Both arguments must be PdfGray8RenderingSurface, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public IMaskRenderingSurface Merge(IMaskRenderingSurface _topMask, IMaskRenderingSurface _mergedMask, BoundingBox mergeBounds) {
            var height = mergeBounds.Height;
            var width = mergeBounds.Width;
            PdfGray8RenderingSurface topMask = (PdfGray8RenderingSurface)_topMask;
            PdfGray8RenderingSurface mergedMask = (PdfGray8RenderingSurface)_mergedMask;

            var mergedXOffset = mergeBounds.X1 - this.Bounds.X1;
            var mergedYOffset = mergeBounds.Y1 - this.Bounds.Y1;
            var mergedWidth = this.Bounds.Width;
            var topMaskXOffset = mergeBounds.X1 - topMask.Bounds.X1;
            var topMaskYOffset = mergeBounds.Y1 - topMask.Bounds.Y1;
            var topMaskWidth = topMask.Width;

            for (int currentRow = 0; currentRow < height; currentRow++) {
                for (int currentColumn = 0; currentColumn < width; currentColumn++) {
                    var topMaskY = currentRow + topMaskYOffset;
                    var topMaskX = currentColumn + topMaskXOffset;
                    var targetY = currentRow + mergedYOffset;
                    var targetX = currentColumn + mergedXOffset;

                    // Per pixel, the two values are multiplied as fractions of 255: a 0 in either
                    // gives 0, and a 255 in one gives the other value exactly.
                    if ((bitmap[(targetY * mergedWidth) + targetX] == 0) || (topMask.bitmap[(topMaskY * topMaskWidth) + topMaskX] == 0)) {
                        mergedMask.Bitmap[(targetY * mergedWidth) + targetX] = 0;
                        continue;
                    }
                    if (bitmap[(targetY * mergedWidth) + targetX] == 255) {
                        mergedMask.Bitmap[(targetY * mergedWidth) + targetX] = topMask.bitmap[(topMaskY * topMaskWidth) + topMaskX];
                        continue;
                    }
                    if (topMask.bitmap[(topMaskY * topMaskWidth) + topMaskX] == 255) {
                        mergedMask.Bitmap[(targetY * mergedWidth) + targetX] = bitmap[(targetY * mergedWidth) + targetX];
                        continue;
                    }
                    // (255 + a * b) >> 8 approximates a * b / 255 without a division; for a = 128
                    // and b = 128 it gives (255 + 16384) >> 8 = 64.
                    mergedMask.Bitmap[(targetY * mergedWidth) + targetX] = (byte)((255 + (bitmap[(targetY * mergedWidth) + targetX] * topMask.bitmap[(topMaskY * topMaskWidth) + topMaskX])) >> 8);
                }
            }
            return mergedMask;
        }

        /// <summary>
        /// The result covers the union of both masks' bounds and starts as zeros, so any area
        /// covered by neither mask stays 0. secondMask is copied in first, then firstMask is
        /// combined over it.
        /// </summary>
        public IMaskRenderingSurface Union(IMaskRenderingSurface _mask1, IMaskRenderingSurface _mask2) {
            PdfGray8RenderingSurface firstMask = (PdfGray8RenderingSurface)_mask1;
            PdfGray8RenderingSurface secondMask = (PdfGray8RenderingSurface)_mask2;
            BoundingBox currentBounds = BoundingBox.Union(firstMask.Bounds, secondMask.Bounds);
            PdfGray8RenderingSurface newMask = new PdfGray8RenderingSurface(currentBounds.X1, currentBounds.Y1, currentBounds.Width, currentBounds.Height);

            for (int currentRow = 0; currentRow < secondMask.Bounds.Height; currentRow++) {
                Buffer.BlockCopy(secondMask.Bitmap, currentRow * secondMask.Bounds.Width, newMask.Bitmap, ((currentRow + secondMask.Bounds.Y1) - newMask.Bounds.Y1) * newMask.Bounds.Width + secondMask.Bounds.X1 - newMask.Bounds.X1, secondMask.Bounds.Width);
            }

            // When the bounds are apart, firstMask is copied as is. The tests compare against X2
            // and Y2 directly, so masks that share only an edge coordinate take the combining
            // path.
            if ((firstMask.Bounds.X1 > secondMask.Bounds.X2) || (firstMask.Bounds.X2 < secondMask.Bounds.X1) || (firstMask.Bounds.Y1 > secondMask.Bounds.Y2) || (firstMask.Bounds.Y2 < secondMask.Bounds.Y1)) {
                for (int currentRow = 0; currentRow < firstMask.Bounds.Height; currentRow++) {
                    Buffer.BlockCopy(firstMask.Bitmap, currentRow * firstMask.Bounds.Width, newMask.Bitmap, ((currentRow + firstMask.Bounds.Y1) - newMask.Bounds.Y1) * newMask.Bounds.Width + firstMask.Bounds.X1 - newMask.Bounds.X1, firstMask.Bounds.Width);
                }
            }
            else {
                int newMaskCurrentIndex = ((firstMask.Bounds.Y1 - newMask.Bounds.Y1) * newMask.Bounds.Width) + (firstMask.Bounds.X1 - newMask.Bounds.X1);
                int firstMaskCurrentIndex = 0;
                for (int currentRow = 0; currentRow < firstMask.Bounds.Height; currentRow++) {
                    for (int currentColumn = 0; currentColumn < firstMask.Bounds.Width; currentColumn++) {
                        // Each firstMask pixel is combined with what is already there: 255 in
                        // either stays 255, and otherwise the sum is capped at 255. For example,
                        // 200 + 100 gives 255 and 50 + 60 gives 110; pixels not under secondMask
                        // add to 0 and so keep firstMask's value.
                        if ((newMask.Bitmap[newMaskCurrentIndex + currentColumn] == 255) || (firstMask.Bitmap[firstMaskCurrentIndex + currentColumn] == 255)) {
                            newMask.Bitmap[newMaskCurrentIndex + currentColumn] = 255;
                        }
                        else {
                            int sum = newMask.Bitmap[newMaskCurrentIndex + currentColumn] + firstMask.Bitmap[firstMaskCurrentIndex + currentColumn];
                            if (sum > 255) {
                                sum = 255;
                            }
                            newMask.Bitmap[newMaskCurrentIndex + currentColumn] = (byte)sum;
                        }
                    }

                    // Each index advances by its own buffer's row width, because the union is
                    // usually wider than firstMask.
                    newMaskCurrentIndex += newMask.Bounds.Width;
                    firstMaskCurrentIndex += firstMask.Bounds.Width;
                }
            }
            return newMask;
        }

        public int GetIndexForPixel(int x, int y, int xOrigin, int yOrigin, int width) {
            // Returns the row-major offset; for x = 15, y = 22, origin (10, 20) and width 100 it
            // returns 2 * 100 + 5 = 205.
            return ((y - yOrigin) * width) + (x - xOrigin);
        }

        public byte[] GetMaskLine(int y, int yOrigin) {
            // fake implementation (not nice but fast)
            return this.bitmap;
        }

        public void Adjust(byte alpha) {
            // Alpha 255 would leave every value unchanged, so the loop is skipped.
            if (alpha != 255) {
                var length = this.bitmap.Length;
                for (int index = 0; index < length; index++) {
                    // Uses the same scaling as Merge: value 255 with alpha 128 gives (255 + 32640)
                    // >> 8 = 128, and 0 stays 0.
                    this.bitmap[index] = (byte)((255 + (this.bitmap[index] * alpha)) >> 8);
                }
            }
        }

        public void ApplyTransferFunction(PdfFunction transferFunction) {
            // Caches the result for each distinct byte value, so the function is called at most
            // 256 times whatever the buffer size.
            Dictionary<Byte, Byte> evaluatedValues = new Dictionary<Byte, Byte>();

            Byte currentValue;
            Double[] x = new Double[1];
            Double[] y;

            var length = bitmap.Length;
            for (int index = 0; index < length; index++) {
                if (evaluatedValues.ContainsKey(bitmap[index])) {
                    bitmap[index] = evaluatedValues[bitmap[index]];
                } else {
                    currentValue = bitmap[index];
                    // The input is normalized to 0..1, and the first output is scaled back to
                    // 0..255 and rounded. For example, byte 51 is passed as 0.2, and an output of
                    // 0.5 is stored as 128.
                    x[0] = (Double)bitmap[index] / 255.0;
                    y = transferFunction.Calculate(x);
                    bitmap[index] = (byte)((y[0] * 255.0) + 0.5);
                    // The cache key is the value before replacement, so later pixels with the same
                    // original value reuse this result.
                    evaluatedValues[currentValue] = bitmap[index];
                }
            }
        }

        public object GetMaskRenderer() {
            // Returns a new painter bound to this surface on every call.
            return new Gray8MaskPainter(this);
        }
        #endregion

        internal override int GetStripByteCount() {
            // One byte per pixel over all Bounds.Height rows.
            return this.Bounds.Height * this.Bounds.Width;
        }

        internal override void WriteStrips(Stream stream, int[] stripOffsets, int[] stripByteCounts) {
            var width = this.Bounds.Width;
            var height = this.Bounds.Height;
            var data = this.Bitmap;
            // Writes the whole buffer as one block at the stream's current position.
            stream.Write(data, 0, width * height);
        }

        internal override void WriteCompressedStrips(Stream stream, TiffCompression compression, int[] stripOffsets, int[] stripByteCounts) {
            var width = this.Bounds.Width;
            var height = this.Bounds.Height;
            var data = this.Bitmap;
            long position;
            // Deflate saves the start position, and after encoding it sets Position to start plus
            // the encoded length that FlateEncode returns. Every other compression value goes to
            // the LZW branch.
            if (compression == TiffCompression.Deflate) {
                position = stream.Position;
                var length = Filter.FlateEncode(new MemoryStream(data), stream);
                stream.Position = position + length;
            }
            else {
                var buffer = new MemoryStream(data);
                // The LZW filter is built from an empty dictionary.
                var filter = new LzwFilter(new PdfCosDictionary());
                filter.Encode(buffer, stream);
            }
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count) {
            var width = this.Bounds.Width;
            // Copies Bounds.Width bytes, the full width of row y, into buffer starting at offset.
            Buffer.BlockCopy(this.Bitmap, y * width, buffer, offset, width);
        }
    }
}
