namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Contains methods for computation of pixels of the image which is build by drawing lines.
    /// </summary>
    internal class RgbBytePainter : ScanlinePainter
    {
        private PdfByteRenderingSurface surface;
        private byte[] pixelBuffer;
        private const int BufferPixelCount = 16384;

        internal RgbBytePainter(PdfByteRenderingSurface address)
        {
            this.surface = address;
            // Scratch row of 8192 * 8 = 65536 bytes: 16384 pixels at four bytes each.
            this.pixelBuffer = new byte[8192 * 8];
        }

        internal override void PaintScanline(Scanline address)
        {
            int row = address.Row;
            for (int count = address.SpanCount(), i = 1; i <= count; i++)
            {
                CoverageSpan span = address.Spans[i];
                // The target has three bytes per pixel, so the offset is scaled by 3. The colour
                // goes through as the packed int in parentWindow, with no grey conversion.
                this.Blender.BlendThreeChannel(this.surface.Bitmap, ((row - this.surface.Bounds.Y1) * this.surface.PixelWidth + (span.X - this.surface.Bounds.X1)) * 3, span.Length, this.Color, address.Coverage, span.CoverageOffset);
            }
        }

        /// <summary>
        /// outputMap must not exceed 16384 pixels, the capacity of the scratch row.
        /// </summary>
        internal override void PaintColors(int address, int previousAddress, int outputMap, int[] containerSet, int variableEnabled, byte[] parentContainer, int idHandle)
        {
            for (int i = 0; i < outputMap; i++)
            {
                // Reorders packed ARGB into R, G, B, A byte order, so 0x80102030 is stored as
                // 0x10, 0x20, 0x30, 0x80.
                this.pixelBuffer[4 * i + 3] = (byte)((containerSet[variableEnabled + i] >> 24) & 0xFF);
                this.pixelBuffer[4 * i] = (byte)((containerSet[variableEnabled + i] >> 16) & 0xFF);
                this.pixelBuffer[4 * i + 1] = (byte)((containerSet[variableEnabled + i] >> 8) & 0xFF);
                this.pixelBuffer[4 * i + 2] = (byte)((containerSet[variableEnabled + i]) & 0xFF);
            }

            this.Blender.BlendThreeChannel(this.surface.Bitmap, ((previousAddress - this.surface.Bounds.Y1) * this.surface.PixelWidth + (address - this.surface.Bounds.X1)) * 3, outputMap, this.pixelBuffer, 0, parentContainer, idHandle);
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
                // The destination uses three bytes per pixel and the source four.
                this.Blender.BlendThreeChannel(this.surface.Bitmap, ((i + idHandle - this.surface.Bounds.Y1) * this.surface.PixelWidth + (parentContainer - this.surface.Bounds.X1)) * 3, containerSet, sourceBitmap, ((i + outputMap - address.Bounds.Y1) * address.PixelWidth + previousAddress - address.Bounds.X1) * 4, mask, i * maskStride + maskOffset);
            }
        }
    }
}
