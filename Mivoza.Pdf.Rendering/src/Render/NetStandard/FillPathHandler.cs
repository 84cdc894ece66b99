namespace Mivoza.Pdf.Render.NetStandard
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering;
    using Mivoza.Pdf.Rendering.Core;

    /// <summary>
    /// Callback that receives a path, a rendering graphics state and a fill mode.
    /// </summary>
    internal delegate void FillPathHandler(GraphicPath path, PdfRenderingGraphicsState gs, PdfFillMode fillMode, bool isTextPath);
}
