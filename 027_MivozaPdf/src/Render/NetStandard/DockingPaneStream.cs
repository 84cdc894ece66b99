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
    internal class DockingPaneStream
    {
        internal BoundingBox address;
        internal BoundingBox containerSet;
        internal IMaskRenderingSurface outputMap;
        internal IMaskRenderingSurface previousAddress;
        internal bool parentContainer;
        private IMaskRenderingSurface softMask;

        internal DockingPaneStream()
        {
        }

        internal DockingPaneStream(DockingPaneStream source)
        {
            address = new BoundingBox(source.address);
            containerSet = new BoundingBox(source.containerSet);
            outputMap = source.outputMap;
            previousAddress = source.previousAddress;
            parentContainer = source.parentContainer;
            softMask = source.softMask;
        }

        /// <summary>
        /// Sets a new clip: the box and its mask (null when the clip is the box itself). A clip
        /// that adds to a previous adding clip is united with it.
        /// </summary>
        internal void BatchBuildClient(IMaskRenderingSurface mask, BoundingBox box, bool addsToPrevious)
        {
            if (addsToPrevious && parentContainer && outputMap != null && mask != null)
            {
                mask = outputMap.Union(outputMap, mask);
                box = BoundingBox.Intersect(mask.MaskBounds, containerSet);
                mask = mask.Extract(box);
            }
            address = box;
            outputMap = mask;
            parentContainer = addsToPrevious;
            Combine();
        }

        /// <summary>
        /// Sets the soft mask, or removes it with null.
        /// </summary>
        internal void OpenEditor(IMaskRenderingSurface mask)
        {
            softMask = mask;
            Combine();
        }

        private void Combine()
        {
            if (softMask == null || address.Width <= 0 || address.Height <= 0)
            {
                previousAddress = outputMap;
                return;
            }
            // Outside its own box the soft mask leaves the drawing unmasked.
            IMaskRenderingSurface soft = softMask.Expand(BoundingBox.Union(softMask.MaskBounds, address)).Extract(address);
            previousAddress = outputMap == null ? soft : outputMap.Merge(soft, BoundingBox.Intersect(outputMap.MaskBounds, address));
        }
    }
}
