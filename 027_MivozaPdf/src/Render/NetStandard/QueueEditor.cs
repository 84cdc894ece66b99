namespace Mivoza.Pdf.Render.NetStandard
{
	using System;
	using Mivoza.Pdf.Rendering.RenderingSurfaces;

    internal class QueueEditor : ScanlinePainter
    {
        private PdfGray8RenderingSurface parentContainer;

        internal QueueEditor(PdfGray8RenderingSurface address)
        {
            this.parentContainer = address;
        }

        internal override IMaskRenderingSurface GetMaskSurface()
        {
            return this.parentContainer;
        }

        internal override void PaintScanline(SymbolContext address)
        {
            int row = address.BuildNetwork;

            int count = address.SortQueue();
            for (int i = 1; i <= count; i++)
            {
                ToolbarList span = address.versionCount[i];
                // Coverage bytes are copied one per pixel from uriList, starting at
                // span.outputMap, span.previousAddress bytes long. Spans are numbered from 1.
                System.Buffer.BlockCopy(address.uriList, span.outputMap, this.parentContainer.Bitmap, (row - this.parentContainer.Bounds.Y1) * this.parentContainer.idHandle + span.address - this.parentContainer.Bounds.X1, span.previousAddress);
            }
        }
    }
}
