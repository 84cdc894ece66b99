/*
 * Holds what every rendering surface shares: device-space Bounds, pixel width and height, surface
 * type, channel count, color space, and the transparency-group flags and alpha. Subclasses own the
 * pixel array and supply it through AllocateBitmap, CreateSharedBitmapSurface, ReplaceBitmap and
 * the pixel and span accessors; the base versions of these do nothing, return -1 or throw.
 * ShallowClone pairs CreateSharedBitmapSurface with a field-by-field copy, and EnlargeToInclude
 * grows the array through CopyBitmap and ReplaceBitmap. The Nth-pixel methods turn a linear index
 * into x and y before calling the per-pixel virtuals, and the strip methods and Save write the
 * pixels out.
 */
namespace Mivoza.Pdf.Rendering.RenderingSurfaces {
    using System;
    using Mivoza.Pdf.Render.NetStandard;
    using System.Diagnostics;
    using Mivoza.Pdf.Rendering.Core;
    using System.ComponentModel;
    using System.IO;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Imaging.Tiff;
    /// <summary>
    /// Represents base class for rendering surface.
    /// </summary>
    public abstract class PdfRenderingSurface : IImageDataProvider {

        /// <summary>
        /// There is one painter per surface, assigned by the subclass when it allocates. GetPainter
        /// hands out this same instance after setting its color, so every caller shares that color
        /// state.
        /// </summary>
        internal ScanlinePainter Painter;
        protected PdfRenderingSurfaceType type;
        /// <summary>
        /// PixelWidth and PixelHeight are stored apart from Bounds. AllocateBitmap and
        /// EnlargeToInclude set both, while SetLocation moves only Bounds.
        /// </summary>
        internal int PixelWidth;
        internal int PixelHeight;
        protected int channelCount;
        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox Bounds;
        private bool flattenOntoWhite;
        private bool isKnockout;
        protected PdfRenderingSurface baseSurface;
        protected PdfColorSpace colorSpace;

        protected bool hasAlphaChannel;
        private bool isIsolated;
        private double alpha;

        /// <summary>
        /// Initializes instance of <see cref="PdfRenderingSurface"/>.
        /// </summary>
        public PdfRenderingSurface() {
            // A new surface is its own base surface; subclasses can assign a different one through
            // the protected field.
            this.baseSurface = this;
        }

        /// <summary>
        /// Gets surface type.
        /// </summary>
        public PdfRenderingSurfaceType Type {
            get {
                return this.type;
            }
        }

        internal SurfaceMemoryLayout MemoryLayout {
            get {
                // Int-packed types map to PackedInt, four-byte types to FourBytes, and the types
                // with one byte per channel to ByteChannels; any other type value throws
                // NotImplementedException.
                SurfaceMemoryLayout result = SurfaceMemoryLayout.ByteChannels;
                switch (this.type) {
                    case PdfRenderingSurfaceType.ArgbInt:
                    case PdfRenderingSurfaceType.RgbaInt:
                    case PdfRenderingSurfaceType.BgraInt: {
                        result = SurfaceMemoryLayout.PackedInt;
                    }
                        break;
                    case PdfRenderingSurfaceType.ArgbByte:
                    case PdfRenderingSurfaceType.RgbaByte:
                    case PdfRenderingSurfaceType.BgraByte: {
                        result = SurfaceMemoryLayout.FourBytes;
                    }
                        break;
                    case PdfRenderingSurfaceType.Gray8:
                    case PdfRenderingSurfaceType.RgbByte:
                    case PdfRenderingSurfaceType.BgrByte:
                    case PdfRenderingSurfaceType.BlackWhite: {
                        result = SurfaceMemoryLayout.ByteChannels;
                    }
                        break;
                    default: {
                        throw new NotImplementedException();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets rendering surface min x.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int X {
            get {
                // X and Y are read from Bounds, so they follow SetLocation.
                return Bounds.X1;
            }
        }

        /// <summary>
        /// Gets rendering surface min y.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Y {
            get {
                return Bounds.Y1;
            }
        }

        /// <summary>
        /// Gets rendering surface width.
        /// </summary>
        public int Width {
            get {
                // Width and Height return the stored pixel sizes, not the Bounds size; the two
                // agree after AllocateBitmap and EnlargeToInclude.
                return this.PixelWidth;
            }
        }

        /// <summary>
        /// Gets rendering surface height.
        /// </summary>
        public int Height {
            get {
                return this.PixelHeight;
            }
        }

        /// <summary>
        /// Gets or sets channel count.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int ChannelCount {
            get { return this.channelCount; }
            internal set {
                this.channelCount = value;
            }
        }

        internal virtual Int64 BitmapSize {
            // Multiplies the Bounds size by the channel count; for example, 100 by 50 with 4
            // channels gives 20000.
            get { return this.Bounds.Width * this.Bounds.Height * this.ChannelCount; }
        }

        internal virtual bool FlattenOntoWhite {
            get { return this.flattenOntoWhite; }
            set {
                this.flattenOntoWhite = value;
            }
        }

        /// <summary>
        /// Gets or sets color space.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual PdfColorSpace ColorSpace {
            get {
                return this.colorSpace;
            }
            set {
                this.colorSpace = value;
            }
        }

        /// <summary>
        /// Gets whether rendering surface supports alpha channel.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool HasAlphaChannel {
            get {
                return hasAlphaChannel;
            }
        }

        /// <summary>
        /// Gets or sets if rendering surface should be cloned in transparency group.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsIsolated {
            get {
                return this.isIsolated;
            }
            set {
                this.isIsolated = value;
            }
        }

        /// <summary>
        /// Gets or sets if rendering surface should be cloned in transparency group created by soft mask.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsKnockout {
            get {
                return this.isKnockout;
            }
            set {
                this.isKnockout = value;
            }
        }

        /// <summary>
        /// Gets or sets transparency group alpha value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double Alpha {
            get {
                return this.alpha;
            }
            set {
                this.alpha = value;
            }
        }

        /// <summary>
        /// Gets base transparency group surface.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface BaseSurface {
            get { return this.baseSurface; }
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetSize(int width, int height) {
            // Reallocates through the subclass's AllocateBitmap at origin 0,0, which resets any
            // earlier location; in this base class the call does nothing.
            this.AllocateBitmap(0, 0, width, height);
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetLocation(int x, int y) {
            // X2 and Y2 are computed before X1 and Y1 are overwritten, which preserves the size:
            // bounds (10, 20)-(110, 70) moved to (0, 5) become (0, 5)-(100, 55).
            this.Bounds.X2 = x + (this.Bounds.X2 - this.Bounds.X1);
            this.Bounds.Y2 = y + (this.Bounds.Y2 - this.Bounds.Y1);
            this.Bounds.X1 = x;
            this.Bounds.Y1 = y;
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetColorForOpaquePixels(Int32 argb) {

        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetColorForOpaquePixelsInNativeFormat(Int32 argb) {

        }

        /// <summary>
        /// The base version allocates nothing; SetSize and the Gray8 constructors depend on an
        /// override to get a buffer.
        /// </summary>
        internal virtual void AllocateBitmap(int x, int y, int width, int height) {
        }

        /// <summary>
        /// Adjusts alpha channel.
        /// </summary>
        /// <param name="alpha"><see cref="Byte"/> that contains alpha.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void AdjustAlpha(byte alpha) {
        }

        internal ScanlinePainter GetPainter(int value) {
            // Sets the color on the surface's single painter and returns that same painter, not a
            // new one.
            this.Painter.SetColor(value);
            return Painter;
        }

        internal virtual void FinishRendering() {
        }

        /// <summary>
        /// Converts rendering surface from ARGB premultiplied format to BGRA
        /// </summary>
        public virtual void ConvertFromBgra() {
        }

        internal virtual IMaskRenderingSurface CreateMaskSurface(int x, int y, int width, int height) {
            // The default mask is a one-byte-per-pixel gray surface placed at the given device
            // position.
            return new PdfGray8RenderingSurface(x, y, width, height);
        }

        internal virtual PdfRenderingSurface CreateArgbSurface(int x, int y, int width, int height) {
            // The default ARGB surface for the given bounds; subclasses can return another kind.
            return new PdfArgbIntRenderingSurface(x, y, width, height);
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface ShallowClone() {
            // CreateSharedBitmapSurface gives a surface that shares the pixel array. Everything else is copied
            // field by field, so a new field added to this class must be added here too.
            PdfRenderingSurface result = this.CreateSharedBitmapSurface();
            // The shared surface can come back with empty geometry, as the Gray8 one does at 0 by
            // 0, so Bounds and pixel sizes must be copied for it to address the shared array
            // correctly.
            result.Bounds.X1 = this.Bounds.X1;
            result.Bounds.Y1 = this.Bounds.Y1;
            result.Bounds.X2 = this.Bounds.X2;
            result.Bounds.Y2 = this.Bounds.Y2;
            result.PixelWidth = this.PixelWidth;
            result.PixelHeight = this.PixelHeight;
            result.type = this.type;
            result.channelCount = this.channelCount;
            result.colorSpace = this.colorSpace;
            result.hasAlphaChannel = this.hasAlphaChannel;
            result.isIsolated = this.isIsolated;
            result.isKnockout = this.isKnockout;
            result.alpha = this.alpha;
            return result;
        }

        internal virtual PdfRenderingSurface CreateSharedBitmapSurface() {
            // The base class has no array to share, so ShallowClone only works on subclasses that
            // override this.
            throw new NotImplementedException();
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height) {
            // Same as the five-argument overload, but no pixels are copied.
            return CreateCompatibleSurface(x, y, width, height, false);
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData) {
            throw new NotImplementedException();
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Clear(int color) {
            // Splits a 32-bit ARGB value into alpha in bits 24-31, red in 16-23, green in 8-15 and
            // blue in 0-7. Masking with 0xFF keeps the right byte even though >> on a negative int
            // shifts in sign bits; for example, 0x80FF0000 yields a = 128, r = 255, g = 0, b = 0.
            this.Clear((byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF), (byte)((color >> 24) & 0xFF));
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Clear(byte r, byte g, byte b, byte a) {
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetPixel(int x, int y, byte[] color, int colorOffset) {
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual int GetPixel(int x, int y, byte[] color, int colorOffset) {
            return -1;
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void GetSpan(int x, int y, int width, byte[] span, int spanOffset) {
            throw new NotImplementedException();
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetSpan(int x, int y, int width, byte[] span, int spanOffset) {
            throw new NotImplementedException();
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int GetNthPixel(int pixelIndex, byte[] color, int colorOffset) {
            // The index is row-major over PixelWidth: with a width of 100, index 250 is x = 50, y
            // = 2. A PixelWidth of zero makes the division throw DivideByZeroException.
            var x = pixelIndex % this.PixelWidth;
            var y = pixelIndex / this.PixelWidth;
            return GetPixel(x, y, color, colorOffset);
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset) {
            // Splits the index the same way, then reads width pixels from that point through the
            // subclass's GetSpan, which throws in this base class.
            var x = pixelIndex % this.PixelWidth;
            var y = pixelIndex / this.PixelWidth;
            GetSpan(x, y, width, color, colorOffset);
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetNthPixel(int pixelIndex, byte[] color, int colorOffset) {
            // Same index split; the pixel is written by the subclass's SetPixel, which does
            // nothing in this base class.
            var x = pixelIndex % this.PixelWidth;
            var y = pixelIndex / this.PixelWidth;
            SetPixel(x, y, color, colorOffset);
        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetNthPixels(int pixelIndex, int width, byte[] color, int colorOffset) {
            // Same index split; the span is written by the subclass's SetSpan, which throws in
            // this base class.
            var x = pixelIndex % this.PixelWidth;
            var y = pixelIndex / this.PixelWidth;
            SetSpan(x, y, width, color, colorOffset);
        }

        internal virtual void WriteRawPixels(System.IO.Stream stream) {
        }

        internal virtual SurfaceStream GetSurfaceStream() {
            return null;
        }

        internal virtual bool CanHold(int width, int height) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// EnlargeToInclude calls this with the new array while Bounds still hold the old bounds;
        /// the base version does nothing.
        /// </summary>
        internal virtual void ReplaceBitmap(Object bitmap) {

        }

        /// <summary>
        /// Grows the surface so it also covers bounds, and does nothing when the union equals the
        /// current bounds. The old pixels are copied to their place in the new buffer. The new area
        /// is zero, except when a subclass's ReplaceBitmap does something more with it.
        /// </summary>
        internal void EnlargeToInclude(BoundingBox bounds) {
            // Takes the union of the current and requested bounds; if it equals the current
            // bounds, the request already fits and nothing changes.
            var result = BoundingBox.Union(this.Bounds, bounds);
            if (!BoundingBox.AreEqual(result, this.Bounds)) {
                var byteSurface = this as PdfByteRenderingSurface;
                Array newBitmap;
                if (byteSurface != null) {
                    // Byte surfaces get width * height * channelCount bytes, and any other surface
                    // is handled as a PdfIntRenderingSurface with one int per pixel. For example,
                    // (0, 0)-(100, 50) enlarged by (80, 40)-(150, 90) becomes (0, 0)-(150, 90), so
                    // a 3-channel byte surface gets 150 * 90 * 3 = 40500 bytes.
                    newBitmap = new byte[result.Width * result.Height * this.channelCount];
                    this.CopyBitmap((byte[])newBitmap, result, byteSurface.Bitmap, this.Bounds, this.channelCount);
                }
                else {
                    var intSurface = this as PdfIntRenderingSurface;
                    newBitmap = new int[result.Width * result.Height];
                    this.CopyBitmap((int[])newBitmap, result, intSurface.Bitmap, this.Bounds);
                }

                // ReplaceBitmap runs before Bounds and the pixel sizes change, so an override sees
                // the old geometry together with the new array.
                this.ReplaceBitmap(newBitmap);
                this.Bounds = result;
                this.PixelWidth = result.Width;
                this.PixelHeight = result.Height;
            }
        }

        private void CopyBitmap(byte[] target, BoundingBox targetBounds, byte[] source, BoundingBox sourceBounds, int channels) {
            // Copies source row by row into a target whose bounds must contain the source bounds.
            // Offsets are worked out in pixels and then scaled by channels: source at (10, 10)
            // with width 10 and 3 channels, going into a target at (0, 0) with width 30, puts row
            // 0 at ((0 + 10) * 30 + 10) * 3 = 930 and copies 30 bytes per row.
            var xOffset = sourceBounds.X1 - targetBounds.X1;
            var yOffset = sourceBounds.Y1 - targetBounds.Y1;
            var targetWidth = targetBounds.Width;
            var sourceStride = sourceBounds.Width * channels;
            for (int currentRow = 0, rows = sourceBounds.Height; currentRow < rows; currentRow++) {
                Buffer.BlockCopy(source, currentRow * sourceStride, target, ((currentRow + yOffset) * targetWidth + xOffset) * channels, sourceStride);
            }
        }

        private void CopyBitmap(int[] target, BoundingBox targetBounds, int[] source, BoundingBox sourceBounds) {
            // Same placement with one int per pixel; the target bounds must contain the source
            // bounds.
            var xOffset = sourceBounds.X1 - targetBounds.X1;
            var yOffset = sourceBounds.Y1 - targetBounds.Y1;
            var targetWidth = targetBounds.Width;
            var sourceWidth = sourceBounds.Width;
            for (int currentRow = 0, rows = sourceBounds.Height; currentRow < rows; currentRow++) {
                // Buffer.BlockCopy counts bytes, so the length is sourceWidth * 4. The offsets
                // are element indices scaled by 4 as well.
                Buffer.BlockCopy(source, currentRow * sourceWidth * 4, target, ((currentRow + yOffset) * targetWidth + xOffset) * 4, sourceWidth * 4);
            }
        }

        /// <summary>
        /// Converts to soft mask.
        /// </summary>
        /// <param name="luminosity"></param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IMaskRenderingSurface ConvertToSoftMask(Boolean luminosity) {
            throw new NotImplementedException();
        }

        internal virtual int GetRowsPerStrip() {
            // By default a single strip covers every row.
            return this.Bounds.Height;
        }

        internal virtual int GetStripByteCount() {
            // The default assumes four bytes per pixel; the Gray8 surface overrides it with one.
            return this.Bounds.Height * this.Bounds.Width * 4;
        }

        /// <summary>
        /// The base version writes nothing.
        /// </summary>
        internal virtual void WriteStrips(Stream stream, int[] stripOffsets, int[] stripByteCounts) {

        }

        internal virtual void WriteCompressedStrips(Stream stream, TiffCompression compression, int[] stripOffsets, int[] stripByteCounts) {

        }

        /// <internalonly/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count) {
            // Surfaces that do not provide row access throw NotSupportedException.
            throw new NotSupportedException();
        }

        /// <internalonly/>
        [Conditional("DEBUG"), Conditional("EXPERIMENTAL")]
        public void Save(string name) {
            // Calls to Save are removed at compile time unless DEBUG or EXPERIMENTAL is defined.
            // The raw bytes carry no header, so the file name records the layout; for example,
            // name "page" on a 100 by 50 one-channel surface gives page_W100_H50_CC1.raw.
            var fs = System.IO.File.OpenWrite(string.Format("{0}_W{1}_H{2}_CC{3}.raw", name, this.Width, this.Height, this.channelCount));
            // The bytes come from the subclass's WriteRawPixels; the base version writes none.
            this.WriteRawPixels(fs);
            fs.Flush();
            fs.Close();
        }
    }
}
