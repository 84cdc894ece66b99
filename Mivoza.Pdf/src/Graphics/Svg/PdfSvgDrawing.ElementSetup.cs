using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Svg
{
    /// <summary>
    /// Represents an SVG drawing.
    /// </summary>
    public partial class PdfSvgDrawing : PdfFormXObject
    {
        /// <summary>
        /// Setup step run before an element is drawn. Each case has to pair with the teardown in
        /// ShowMenu.
        /// </summary>
        private void BeginElement(PdfGraphics graphics, XmlNode node)
        {
            switch (node.Name.LocalName)
            {
                case "svg":
                    BeginSvg(graphics, node);
                    break;

                case "g":
                    BeginGroup(graphics, node);
                    break;

                case "rect":
                    BeginRect(graphics, node);
                    break;

                case "circle":
                    BeginCircle(graphics, node);
                    break;

                case "ellipse":
                    BeginEllipse(graphics, node);
                    break;

                case "line":
                    BeginLine(graphics, node);
                    break;

                case "polygon":
                case "polyline":
                    BeginPolyline(graphics, node);
                    break;

                case "path":
                    BeginPath(graphics, node);
                    break;

                case "image":
                    BeginImage(graphics, node);
                    break;

                case "text":
                    BeginText(graphics, node);
                    break;
            }
        }

        /// <summary>
        /// Setup for a group. It always saves state so ResolveLine's restore is always balanced,
        /// and the transform is applied before the clip, so the clip is in group units.
        /// </summary>
        private void BeginGroup(PdfGraphics graphics, XmlNode node)
        {
            graphics.SaveGraphicsState();

            PdfMatrix matrix = SvgHelper.GetTransform(node, nameCache.GetName("transform"));

            if (matrix != null)
            {
                graphics.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
            }

            XmlNode tmpNode = SvgHelper.ResolveClipPath(node, nameCache.GetName("clip-path"));

            if (tmpNode != null)
            {
                ApplyClipPath(graphics, node, tmpNode);
            }
        }

        private void BeginRect(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }

        private void BeginCircle(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }

        private void BeginEllipse(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }

        private void BeginLine(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }

        private void BeginPolyline(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }

        private void BeginPath(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }

        private void BeginImage(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }

        private void BeginText(PdfGraphics graphics, XmlNode node)
        {
            BeginDrawable(graphics, node);
        }
    }
}
