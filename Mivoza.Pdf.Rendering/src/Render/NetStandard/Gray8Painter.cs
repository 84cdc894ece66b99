namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    internal class Gray8Painter : ScanlinePainter
    {
        /// <summary>
        /// Packed fill value for this target: alpha in bits 8-15, grey in bits 0-7.
        /// </summary>
        private int grayAlphaColor;
        private PdfByteRenderingSurface surface;
        private byte[] pixelBuffer;
        private const int BufferPixelCount = 16384;

        internal Gray8Painter(PdfByteRenderingSurface address)
        {
            this.surface = address;
            // Scratch row of 32768 bytes, enough for 16384 grey/alpha pairs built by PaintColors.
            this.pixelBuffer = new byte[8192 * 4];
        }

        internal override void SetColor(int address)
        {
            Color = address;
            byte alpha = (byte)((address >> 24) & 0xFF);
            byte red = (byte)((address >> 16) & 0xFF);
            byte green = (byte)((address >> 8) & 0XFF);
            byte blue = (byte)(address & 0xFF);
            // The division truncates: pure red (255 + 0 + 0) / 3 gives 85.
            byte gray = (byte)((red + green + blue) / 3);

            this.grayAlphaColor = alpha << 8 | gray;
        }

        internal override void PaintScanline(Scanline address)
        {
            int row = address.Row;
            for (int count = address.SpanCount(), i = 1; i <= count; i++)
            {
                CoverageSpan span = address.Spans[i];
                // The target offset is not doubled: here the destination is addressed one byte per
                // pixel, while GrayAlphaPainter uses two.
                this.Blender.BlendGray(this.surface.Bitmap, (row - this.surface.Bounds.Y1) * this.surface.PixelWidth + (span.X - this.surface.Bounds.X1), span.Length, this.grayAlphaColor, address.Coverage, span.CoverageOffset);
            }
        }

        /// <summary>
        /// outputMap must stay at or below 16384 so that its pairs fit the scratch row.
        /// </summary>
        internal override void PaintColors(int address, int previousAddress, int outputMap, int[] containerSet, int variableEnabled, byte[] parentContainer, int idHandle)
        {
            for (int i = 0; i < outputMap; i++)
            {
                byte alpha = (byte)((containerSet[variableEnabled + i] >> 24) & 0xFF);
                byte red = (byte)((containerSet[variableEnabled + i] >> 16) & 0xFF);
                byte green = (byte)((containerSet[variableEnabled + i] >> 8) & 0xFF);
                byte blue = (byte)((containerSet[variableEnabled + i]) & 0xFF);
                this.pixelBuffer[2 * i] = (byte)((red + green + blue) / 3);  // Luminosity is average of RGB
                this.pixelBuffer[2 * i + 1] = alpha;
            }

            this.Blender.BlendGray(this.surface.Bitmap, (previousAddress - this.surface.Bounds.Y1) * this.surface.PixelWidth + (address - this.surface.Bounds.X1), outputMap, this.pixelBuffer, 0, parentContainer, idHandle);
        }

        internal override void CopyRegion(PdfRenderingSurface address, int previousAddress, int outputMap, int containerSet, int variableEnabled, int parentContainer, int idHandle, IMaskRenderingSurface parentWindow, int parentUrl)
        {
            byte[] sourceBitmap = ((PdfByteRenderingSurface)address).Bitmap;
            int maskOffset = parentUrl;
            int maskStride = address.PixelWidth;
            byte[] mask;
            // Without a mask, one row of 0xFF bytes with stride and offset 0 acts as a fully
            // opaque mask for every row.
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
                // The destination offset counts one byte per pixel. The source offset is doubled
                // because source pixels take two bytes.
                this.Blender.BlendGray(this.surface.Bitmap, (i + idHandle - this.surface.Bounds.Y1) * this.surface.PixelWidth + (parentContainer - this.surface.Bounds.X1), containerSet, sourceBitmap, ((i + outputMap - address.Bounds.Y1) * address.PixelWidth + (previousAddress - address.Bounds.X1)) * 2, mask, i * maskStride + maskOffset);
            }
        }
    }
}
