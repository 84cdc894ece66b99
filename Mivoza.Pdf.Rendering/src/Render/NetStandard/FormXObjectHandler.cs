namespace Mivoza.Pdf.Render.NetStandard
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering;

    /// <summary>
    /// Callback that receives a form XObject stream and a rendering graphics state.
    /// </summary>
    internal delegate void FormXObjectHandler(PdfCosStream formXObject, PdfRenderingGraphicsState gs, bool isType3Glyph);
}
