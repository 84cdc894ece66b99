namespace Mivoza.Pdf.Render.NetStandard
{
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Contains methods for computation of pixels of the image which is build by drawing lines.
    /// </summary>
    internal class EmulatorSerializer : ActionContext
    {
        private PdfByteRenderingSurface address;
        private byte[] previousAddress;
        private const int outputMap = 16384;

        internal EmulatorSerializer(PdfByteRenderingSurface address)
        {
            this.address = address;
            // Scratch row of 8192 * 8 = 65536 bytes: 16384 pixels at four bytes each.
            this.previousAddress = new byte[8192 * 8];
        }

        internal override void CloseAspect(SymbolContext address)
        {
            int row = address.BuildNetwork;
            for (int count = address.SortQueue(), i = 1; i <= count; i++)
            {
                ToolbarList span = address.versionCount[i];
                // The target has three bytes per pixel, so the offset is scaled by 3. The colour
                // goes through as the packed int in parentWindow, with no grey conversion.
                this.idHandle.CloseBitmap(this.address.Bitmap, ((row - this.address.Bounds.Y1) * this.address.idHandle + (span.address - this.address.Bounds.X1)) * 3, span.previousAddress, this.parentWindow, address.uriList, span.outputMap);
            }
        }

        /// <summary>
        /// outputMap must not exceed 16384 pixels, the capacity of the scratch row.
        /// </summary>
        internal override void ExitActivity(int address, int previousAddress, int outputMap, int[] containerSet, int variableEnabled, byte[] parentContainer, int idHandle)
        {
            for (int i = 0; i < outputMap; i++)
            {
                // Reorders packed ARGB into R, G, B, A byte order, so 0x80102030 is stored as
                // 0x10, 0x20, 0x30, 0x80.
                this.previousAddress[4 * i + 3] = (byte)((containerSet[variableEnabled + i] >> 24) & 0xFF);
                this.previousAddress[4 * i] = (byte)((containerSet[variableEnabled + i] >> 16) & 0xFF);
                this.previousAddress[4 * i + 1] = (byte)((containerSet[variableEnabled + i] >> 8) & 0xFF);
                this.previousAddress[4 * i + 2] = (byte)((containerSet[variableEnabled + i]) & 0xFF);
            }

            this.idHandle.CloseBitmap(this.address.Bitmap, ((previousAddress - this.address.Bounds.Y1) * this.address.idHandle + (address - this.address.Bounds.X1)) * 3, outputMap, this.previousAddress, 0, parentContainer, idHandle);
        }

        internal override void UpdateAction(PdfRenderingSurface address, int previousAddress, int outputMap, int containerSet, int variableEnabled, int parentContainer, int idHandle, IMaskRenderingSurface parentWindow, int parentUrl)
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
                // The destination uses three bytes per pixel and the source four.
                this.idHandle.CloseBitmap(this.address.Bitmap, ((i + idHandle - this.address.Bounds.Y1) * this.address.idHandle + (parentContainer - this.address.Bounds.X1)) * 3, containerSet, sourceBitmap, ((i + outputMap - address.Bounds.Y1) * address.idHandle + previousAddress - address.Bounds.X1) * 4, mask, i * maskStride + maskOffset);
            }
        }
    }
}
