namespace Mivoza.Pdf.Render.NetStandard
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering;
    using Mivoza.Pdf.Rendering.Core;

    /// <summary>
    /// Callback that receives a shading and a rendering graphics state.
    /// </summary>
    internal delegate void ShadingHandler(GraphicShading sh, PdfRenderingGraphicsState gs);
}
