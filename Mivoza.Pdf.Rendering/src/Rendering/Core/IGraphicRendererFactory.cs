namespace Mivoza.Pdf.Rendering.Core
{
    using System.Diagnostics.CodeAnalysis;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering.RenderingSurfaces;

    /// <summary>
    /// Represents PDF content graphics renderer factory.
    /// </summary>
    public interface IGraphicRendererFactory
    {
        /// <summary>
        /// Each call should return a renderer ready for Init, so one renderer need not be shared
        /// between pages.
        /// </summary>
        IGraphicRenderer CreateRenderer();
    }
}
