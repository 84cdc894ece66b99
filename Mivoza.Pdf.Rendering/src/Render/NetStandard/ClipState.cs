using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Clip state of a graphics state level: the clip box (address), the mask of a clip path
    /// (outputMap, null for a rectangular clip), the soft mask, and the mask painting goes
    /// through (previousAddress): the clip mask combined with the soft mask, cut to the clip box.
    /// parentContainer records that the clip was made by a clip that adds to the previous one
    /// (text clipping), so the next such clip is united with it.
    /// </summary>
    internal class ClipState
    {
        internal BoundingBox ClipBox;
        internal BoundingBox SurfaceBox;
        internal IMaskRenderingSurface ClipMask;
        internal IMaskRenderingSurface PaintMask;
        internal bool AddsToPrevious;
        private IMaskRenderingSurface softMask;

        internal ClipState()
        {
        }

        internal ClipState(ClipState source)
        {
            ClipBox = new BoundingBox(source.ClipBox);
            SurfaceBox = new BoundingBox(source.SurfaceBox);
            ClipMask = source.ClipMask;
            PaintMask = source.PaintMask;
            AddsToPrevious = source.AddsToPrevious;
            softMask = source.softMask;
        }

        /// <summary>
        /// Sets a new clip: the box and its mask (null when the clip is the box itself). A clip
        /// that adds to a previous adding clip is united with it.
        /// </summary>
        internal void SetClip(IMaskRenderingSurface mask, BoundingBox box, bool addsToPrevious)
        {
            if (addsToPrevious && AddsToPrevious && ClipMask != null && mask != null)
            {
                mask = ClipMask.Union(ClipMask, mask);
                box = BoundingBox.Intersect(mask.MaskBounds, SurfaceBox);
                mask = mask.Extract(box);
            }
            ClipBox = box;
            ClipMask = mask;
            AddsToPrevious = addsToPrevious;
            Combine();
        }

        /// <summary>
        /// Sets the soft mask, or removes it with null.
        /// </summary>
        internal void SetSoftMask(IMaskRenderingSurface mask)
        {
            softMask = mask;
            Combine();
        }

        private void Combine()
        {
            if (softMask == null || ClipBox.Width <= 0 || ClipBox.Height <= 0)
            {
                PaintMask = ClipMask;
                return;
            }
            // Outside its own box the soft mask leaves the drawing unmasked.
            IMaskRenderingSurface soft = softMask.Expand(BoundingBox.Union(softMask.MaskBounds, ClipBox)).Extract(ClipBox);
            PaintMask = ClipMask == null ? soft : ClipMask.Merge(soft, BoundingBox.Intersect(ClipMask.MaskBounds, ClipBox));
        }
    }
}
