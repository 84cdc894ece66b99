namespace Mivoza.Pdf.Render.NetStandard
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Callback without parameters.
    /// </summary>
    internal delegate void PopClipHandler();
}
