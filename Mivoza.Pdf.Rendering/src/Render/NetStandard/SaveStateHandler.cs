namespace Mivoza.Pdf.Render.NetStandard
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering;
    using Mivoza.Pdf.Rendering.Core;

    /// <summary>
    /// Callback that receives a rendering graphics state.
    /// </summary>
    internal delegate void SaveStateHandler(PdfRenderingGraphicsState gs);
}
