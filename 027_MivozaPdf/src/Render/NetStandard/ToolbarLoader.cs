namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    internal class ToolbarLoader : ScanlinePainter
    {
        /// <summary>
        /// Packed fill value for this target: alpha in bits 8-15, grey in bits 0-7.
        /// </summary>
        private int containerSet;
        private PdfByteRenderingSurface address;
        private byte[] previousAddress;
        private const int outputMap = 16384;

        internal ToolbarLoader(PdfByteRenderingSurface address)
        {
            this.address = address;
            // Scratch row of 32768 bytes, enough for 16384 grey/alpha pairs built by ExitActivity.
            this.previousAddress = new byte[8192 * 4];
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

            this.containerSet = alpha << 8 | gray;
        }

        internal override void PaintScanline(SymbolContext address)
        {
            int row = address.BuildNetwork;
            for (int count = address.SortQueue(), i = 1; i <= count; i++)
            {
                ToolbarList span = address.versionCount[i];
                // The target offset is not doubled: here the destination is addressed one byte per
                // pixel, while SymbolTree uses two.
                this.Blender.JoinResource(this.address.Bitmap, (row - this.address.Bounds.Y1) * this.address.idHandle + (span.address - this.address.Bounds.X1), span.previousAddress, this.containerSet, address.uriList, span.outputMap);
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
                this.previousAddress[2 * i] = (byte)((red + green + blue) / 3);  // Luminosity is average of RGB
                this.previousAddress[2 * i + 1] = alpha;
            }

            this.Blender.JoinResource(this.address.Bitmap, (previousAddress - this.address.Bounds.Y1) * this.address.idHandle + (address - this.address.Bounds.X1), outputMap, this.previousAddress, 0, parentContainer, idHandle);
        }

        internal override void CopyRegion(PdfRenderingSurface address, int previousAddress, int outputMap, int containerSet, int variableEnabled, int parentContainer, int idHandle, IMaskRenderingSurface parentWindow, int parentUrl)
        {
            byte[] sourceBitmap = ((PdfByteRenderingSurface)address).Bitmap;
            int maskOffset = parentUrl;
            int maskStride = address.idHandle;
            byte[] mask;
            // Without a mask, one row of 0xFF bytes with stride and offset 0 acts as a fully
            // opaque mask for every row.
            if (parentWindow == null)
            {
                parentUrl = 0;
                maskOffset = 0;
                maskStride = 0;
                mask = new byte[address.idHandle];
                for (int i = 0; i < address.idHandle; ++i)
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
                this.Blender.JoinResource(this.address.Bitmap, (i + idHandle - this.address.Bounds.Y1) * this.address.idHandle + (parentContainer - this.address.Bounds.X1), containerSet, sourceBitmap, ((i + outputMap - address.Bounds.Y1) * address.idHandle + (previousAddress - address.Bounds.X1)) * 2, mask, i * maskStride + maskOffset);
            }
        }
    }
}
