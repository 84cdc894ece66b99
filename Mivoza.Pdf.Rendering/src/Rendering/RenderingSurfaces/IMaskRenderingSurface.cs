namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.PdfFunctions;
    using Mivoza.Pdf.Rendering.Core;

    /// <summary>
    /// Represents PDF mask rendering surface.
    /// </summary>
    public interface IMaskRenderingSurface
    {
        /// <summary>
        /// Gets the mask bitmap.
        /// </summary>
        /// <value>
        /// The mask bitmap.
        /// </value>
        object MaskBitmap { get; }

        /// <summary>
        /// Gets the mask bounds.
        /// </summary>
        /// <value>
        /// The mask bounds.
        /// </value>
        BoundingBox MaskBounds { get; }

        /// <summary>
        /// Each operation returns a mask surface and may leave the receiver unchanged.
        /// </summary>
        IMaskRenderingSurface Extract(BoundingBox extractBounds);

        IMaskRenderingSurface Expand(BoundingBox expandBounds);

        IMaskRenderingSurface Merge(IMaskRenderingSurface topMask, BoundingBox mergeBounds);

        IMaskRenderingSurface Merge(IMaskRenderingSurface topMask, IMaskRenderingSurface mergedMask, BoundingBox mergeBounds);

        IMaskRenderingSurface Union(IMaskRenderingSurface mask1, IMaskRenderingSurface mask2);

        /// <summary>
        /// Maps surface coordinates to an index in the mask buffer, relative to the origin and the
        /// row width.
        /// </summary>
        int GetIndexForPixel(int x, int y, int xOrigin, int yOrigin, int width);

        /// <summary>
        /// Returns the mask bytes for row y, with y taken relative to yOrigin.
        /// </summary>
        byte[] GetMaskLine(int y, int yOrigin);

        /// <summary>
        /// Scales the mask by a constant alpha from 0 to 255.
        /// </summary>
        void Adjust(byte alpha);

        /// <summary>
        /// Passes each mask value through the transfer function.
        /// </summary>
        void ApplyTransferFunction(PdfFunction transferFunction);

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "MaskRendererMember")]
        object GetMaskRenderer();
    }
}
