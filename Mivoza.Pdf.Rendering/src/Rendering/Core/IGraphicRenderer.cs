/*
 * Defines the contract a drawing backend implements: it exposes string capabilities, builds a
 * matrix from page box corners and rotation, creates surfaces, is set up through Init, and then
 * receives one call per drawing operation, most of them taking a PdfRenderNode together with the
 * current rendering matrix. Pattern tiles, soft masks, groups, transparency groups and Type 3
 * glyphs each have a Begin and an End member. Most members are marked EditorBrowsable(Never),
 * which keeps them public but hides them from IntelliSense; both CreatePreferredSurface overloads
 * and RenderType3Text are not marked.
 */
namespace Mivoza.Pdf.Rendering.Core
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Represents PDF content graphics renderer.
    /// </summary>
    public interface IGraphicRenderer
    {
        /// <summary>
        /// Gets the capabilities.
        /// </summary>
        /// <value>
        /// The capabilities.
        /// </value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        Dictionary<string, string> Capabilities { get; }

        /// <summary>
        /// Takes a page box as lower-left and upper-right coordinates plus a rotation, and returns
        /// a PdfMatrix, the same type that Init and the drawing members take as renderingMatrix.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        PdfMatrix GetRenderingMatrix(double llx, double lly, double urx, double ury, int rotation);

        /// <summary>
        /// Places the surface by x, y, width and height; the overload after it takes the same
        /// rectangle and also an int array named surface.
        /// </summary>
        PdfRenderingSurface CreatePreferredSurface(int x, int y, int width, int height);

        PdfRenderingSurface CreatePreferredSurface(int[] surface, int x, int y, int width, int height);

        /// <summary>
        /// Receives the surface and matrix together with the page image bounds, the page box, the
        /// rotation, two scale factors sx and sy, and a flag for snapping rectangles to the grid.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void Init(PdfRenderingSurface renderingSurface, PdfMatrix renderingMatrix, BoundingBox pageImageBounds, PdfStandardRectangle pageBox, int rotation, double sx, double sy, bool snapRectanglesToGrid);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void Release();

        /// <summary>
        /// Returns bounds as a double array rather than a BoundingBox and takes the plain
        /// PdfGraphicsState instead of a render node; isStroke separates the stroke case from the
        /// fill case.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        double[] ComputePathBounds(GraphicPath path, PdfGraphicsState gs, PdfMatrix renderingMatrix, bool isStroke);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void StrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ClipStrokePath(PdfRenderNode node, PdfMatrix renderingMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void FillPath(PdfRenderNode node, PdfMatrix renderingMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ClipPath(PdfRenderNode node, PdfMatrix renderingMatrix);

        /// <summary>
        /// ApplyClipPath takes no arguments, so it can act only on state the renderer already
        /// holds, unlike ClipPath and ClipStrokePath.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void ApplyClipPath();

        [EditorBrowsable(EditorBrowsableState.Never)]
        void SaveGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void RestoreGraphicsState(PdfRenderNode node, PdfMatrix renderingMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void SetBlendMode(PdfRenderNode node);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void FillShading(PdfRenderNode node, PdfMatrix renderingMatrix);

        /// <summary>
        /// ScaleImage, ScaleClipImageMask and ScaleImageMask each return a GraphicImage built from
        /// a node and two matrices; the matching Render members take a GraphicImage along with the
        /// same pair of matrices.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        GraphicImage ScaleImage(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void PrepareImage(GraphicImage img);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void RenderImage(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        GraphicImage ScaleClipImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void RenderClipImageMask(PdfRenderNode node, GraphicImage imgMask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

        /// <summary>
        /// Takes a third matrix, maskMatrix, so the mask is placed by its own transform instead of
        /// the image's.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void RenderImageWithMask(PdfRenderNode node, GraphicImage image, GraphicImage mask, PdfMatrix renderingMatrix, PdfMatrix imageMatrix, PdfMatrix maskMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        GraphicImage ScaleImageMask(PdfRenderNode node, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void RenderImageMask(PdfRenderNode node, GraphicImage img, PdfMatrix renderingMatrix, PdfMatrix imageMatrix);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void BeginPatternTile(PdfRenderNode node, PdfMatrix renderingMatrix);

        /// <summary>
        /// EndPatternTile and RenderPattern both take a Dictionary&lt;object, object&gt; cache
        /// whose keys and values are both untyped.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void EndPatternTile(PdfRenderNode node, Dictionary<object, object> renderingCache);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void RenderPattern(PdfRenderNode node, PdfMatrix renderingMatrix, Dictionary<object, object> renderingCache);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void BeginSoftMask(PdfRenderNode node, double sx, double sy);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void EndSoftMask(PdfRenderNode node);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void SetSoftMask(PdfRenderNode node);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void BeginGroup(PdfRenderNode node, double sx, double sy);

        /// <summary>
        /// Unlike the node-driven overload, this one and the next take an explicit bounding box as
        /// a double array, a soft mask and a blend mode, with or without sx and sy; EndGroup takes
        /// the same soft mask and blend mode rather than a node.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void BeginGroup(double[] bbox, GraphicSoftMask softMask, PdfBlendMode blendMode, double sx, double sy);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void EndGroup(GraphicSoftMask softMask, PdfBlendMode blendMode);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void BeginTransparencyGroup(PdfRenderNode node, double sx, double sy);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void EndTransparencyGroup(PdfRenderNode node);

        void RenderType3Text(PdfRenderNode node, PdfMatrix renderingMatrix);

        /// <summary>
        /// BeginType3Glyph is the only Begin member that returns a value, an int.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        int BeginType3Glyph(PdfRenderNode node, double sx, double sy);

        [EditorBrowsable(EditorBrowsableState.Never)]
        void EndType3Glyph(PdfRenderNode node);
    }
}
