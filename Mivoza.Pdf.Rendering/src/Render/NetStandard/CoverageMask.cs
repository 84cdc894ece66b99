using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Soft mask of a paint: a mask surface cut to a box. Coverage outside the box or the mask is
    /// removed, coverage inside is scaled by the mask value.
    /// </summary>
    internal class CoverageMask
    {
        private IMaskRenderingSurface mask;
        private int x1;
        private int y1;
        private int x2;
        private int y2;

        internal void SetMask(IMaskRenderingSurface mask, int x, int y, int width, int height)
        {
            this.mask = mask;
            var bounds = mask.MaskBounds;
            x1 = System.Math.Max(x, bounds.X1);
            y1 = System.Math.Max(y, bounds.Y1);
            x2 = System.Math.Min(x + width, bounds.X2);
            y2 = System.Math.Min(y + height, bounds.Y2);
        }

        /// <summary>
        /// Scales count coverage bytes of row y, starting at pixel x, by the mask.
        /// </summary>
        internal void Apply(int y, int x, byte[] coverage, int offset, int count)
        {
            if (y < y1 || y >= y2)
            {
                System.Array.Clear(coverage, offset, count);
                return;
            }
            var bounds = mask.MaskBounds;
            byte[] line = mask.GetMaskLine(y, bounds.Y1);
            for (int i = 0; i < count; i++)
            {
                int px = x + i;
                if (px < x1 || px >= x2)
                {
                    coverage[offset + i] = 0;
                    continue;
                }
                int value = line[mask.GetIndexForPixel(px, y, bounds.X1, bounds.Y1, bounds.Width)];
                coverage[offset + i] = (byte)((coverage[offset + i] * value + 255) >> 8);
            }
        }
    }
}
