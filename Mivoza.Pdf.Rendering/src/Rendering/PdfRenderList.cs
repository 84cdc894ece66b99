/*
 * Wraps the root render node that PdfPageRenderer.ConvertPageToRenderList records, together with
 * the page rotation at that time. Only this assembly can create a list or read what it holds.
 */
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Pdf render list.
    /// </summary>
    public class PdfRenderList
    {
        private PdfRenderNode _renderNode;
        private int _rotationAngle;

        internal PdfRenderList(PdfRenderNode renderNode)
        {
            _renderNode = renderNode;
        }

        internal PdfRenderNode RenderNode
        {
            get { return _renderNode; }
            set { _renderNode = value; }
        }

        internal int RotationAngle
        {
            get { return _rotationAngle; }
            set { _rotationAngle = value; }
        }
    }
}
