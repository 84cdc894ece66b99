/*
 * Lists the render commands as a public type hidden from IntelliSense; no member has an explicit
 * value, so they number 0 to 27 in declaration order, with None as 0 and EndGroup as 27.
 */
namespace Mivoza.Pdf.Rendering.Core
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.PdfFunctions;
    using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Represents PDF render commands.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum PdfRenderCommand
    {
        None,

        SaveGraphicsState,

        RestoreGraphicsState,

        SetBlendMode,

        StrokePath,

        FillPath,

        /// <summary>
        /// FillAndStrokePath, and EndClip below, have no same-named member on IGraphicRenderer.
        /// </summary>
        FillAndStrokePath,

        ClipPath,

        ClipStrokePath,

        EndClip,

        FillShading,

        FillImage,

        FillImageMask,

        FillImageWithMask,

        ClipImageMask,

        BeginPatternTile,

        EndPatternTile,

        RenderPattern,

        BeginSoftMask,

        EndSoftMask,

        SetSoftMask,

        BeginTransparencyGroup,

        EndTransparencyGroup,

        BeginType3Glyph,

        EndType3Glyph,

        RenderType3Text,

        /// <summary>
        /// Adding new commands after EndGroup keeps every existing numeric value; inserting one
        /// earlier shifts all the commands that follow.
        /// </summary>
        BeginGroup,

        EndGroup,
    }
}
