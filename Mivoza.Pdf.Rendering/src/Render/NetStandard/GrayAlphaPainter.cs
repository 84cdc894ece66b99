namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Contains methods for computation of pixels of the image which is build by drawing lines.
    /// </summary>
    internal class GrayAlphaPainter : ScanlinePainter
    {
        /// <summary>
        /// Packed fill value for the grey-with-alpha target: alpha in bits 8-15, grey in bits 0-7.
        /// </summary>
        private int grayAlphaColor;
        private PdfByteRenderingSurface surface;
        private byte[] pixelBuffer;
        private const int BufferPixelCount = 16384;

        internal GrayAlphaPainter(PdfByteRenderingSurface address)
        {
            this.surface = address;
            // Scratch row for PaintColors: 8192 * 4 = 32768 bytes, room for 16384 grey/alpha
            // pairs.
            this.pixelBuffer = new byte[8192 * 4];
        }

        internal override void SetColor(int address)
        {
            Color = address;
            byte alpha = (byte)((address >> 24) & 0xFF);
            byte red = (byte)((address >> 16) & 0xFF);
            byte green = (byte)((address >> 8) & 0XFF);
            byte blue = (byte)(address & 0xFF);
            // Grey is the truncated mean of R, G and B. For 0xFF804020 it is (128 + 64 + 32) / 3 =
            // 74, so containerSet becomes 0xFF4A.
            byte gray = (byte)((red + green + blue) / 3);

            this.grayAlphaColor = alpha << 8 | gray;
        }

        internal override void PaintScanline(Scanline address)
        {
            int row = address.Row;
            // Spans are numbered from 1 to the count SpanCount returns. The offset is doubled
            // because every target pixel takes two bytes.
            for (int count = address.SpanCount(), i = 1; i <= count; i++)
            {
                CoverageSpan span = address.Spans[i];
                this.Blender.BlendGrayAlpha(this.surface.Bitmap, ((row - this.surface.Bounds.Y1) * this.surface.PixelWidth + (span.X - this.surface.Bounds.X1)) * 2, span.Length, this.grayAlphaColor, address.Coverage, span.CoverageOffset);
            }
        }

        /// <summary>
        /// Converts outputMap packed ARGB pixels, read from containerSet starting at index
        /// variableEnabled, into grey/alpha pairs in the scratch row, then blends them in one call.
        /// outputMap above 16384 would run past the scratch row.
        /// </summary>
        internal override void PaintColors(int address, int previousAddress, int outputMap, int[] containerSet, int variableEnabled, byte[] parentContainer, int idHandle)
        {
            for (int i = 0; i < outputMap; i++)
            {
                byte alpha = (byte)((containerSet[variableEnabled + i] >> 24) & 0xFF);
                byte red = (byte)((containerSet[variableEnabled + i] >> 16) & 0xFF);
                byte green = (byte)((containerSet[variableEnabled + i] >> 8) & 0xFF);
                byte blue = (byte)((containerSet[variableEnabled + i]) & 0xFF);
                this.pixelBuffer[2 * i] = (byte)((red + green + blue) / 3);
                this.pixelBuffer[2 * i + 1] = alpha;
            }

            this.Blender.BlendGrayAlpha(this.surface.Bitmap, ((previousAddress - this.surface.Bounds.Y1) * this.surface.PixelWidth + (address - this.surface.Bounds.X1)) * 2, outputMap, this.pixelBuffer, 0, parentContainer, idHandle);
        }

        internal override void CopyRegion(PdfRenderingSurface address, int previousAddress, int outputMap, int containerSet, int variableEnabled, int parentContainer, int idHandle, IMaskRenderingSurface parentWindow, int parentUrl)
        {
            byte[] sourceBitmap = ((PdfByteRenderingSurface)address).Bitmap;
            int maskOffset = parentUrl;
            int maskStride = address.PixelWidth;
            byte[] mask;
            // Without a mask, one row of 0xFF bytes with stride and offset 0 serves as a fully
            // opaque mask, so every row reads the same bytes.
            if (parentWindow == null)
            {
                parentUrl = 0;
                maskOffset = 0;
                maskStride = 0;
                mask = new byte[address.PixelWidth];
                for (int i = 0; i < address.PixelWidth; ++i)
                {
                    mask[i] = 0xFF;
                }
            }
            else
            {
                mask = ((PdfGray8RenderingSurface)parentWindow).Bitmap;
            }

            for (int i = 0; i < variableEnabled; ++i)
            {
                // Target rows and columns are relative to this surface's bounds, and source rows
                // and columns to the source bounds. Both sides use two bytes per pixel.
                this.Blender.BlendGrayAlpha(this.surface.Bitmap, ((i + idHandle - this.surface.Bounds.Y1) * this.surface.PixelWidth + (parentContainer - this.surface.Bounds.X1)) * 2, containerSet, sourceBitmap, ((i + outputMap - address.Bounds.Y1) * address.PixelWidth + (previousAddress - address.Bounds.X1)) * 2, mask, i * maskStride + maskOffset);
            }
        }
    }
}
