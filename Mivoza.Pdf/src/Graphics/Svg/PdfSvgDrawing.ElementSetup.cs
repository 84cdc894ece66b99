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
        private void BeginElement(PdfGraphics address, XmlNode previousAddress)
        {
            switch (previousAddress.Name.LocalName)
            {
                case "svg":
                    BeginSvg(address, previousAddress);
                    break;

                case "g":
                    BeginGroup(address, previousAddress);
                    break;

                case "rect":
                    BeginRect(address, previousAddress);
                    break;

                case "circle":
                    BeginCircle(address, previousAddress);
                    break;

                case "ellipse":
                    BeginEllipse(address, previousAddress);
                    break;

                case "line":
                    BeginLine(address, previousAddress);
                    break;

                case "polygon":
                case "polyline":
                    BeginPolyline(address, previousAddress);
                    break;

                case "path":
                    BeginPath(address, previousAddress);
                    break;

                case "image":
                    BeginImage(address, previousAddress);
                    break;

                case "text":
                    BeginText(address, previousAddress);
                    break;
            }
        }

        /// <summary>
        /// Setup for a group. It always saves state so ResolveLine's restore is always balanced,
        /// and the transform is applied before the clip, so the clip is in group units.
        /// </summary>
        private void BeginGroup(PdfGraphics address, XmlNode previousAddress)
        {
            address.SaveGraphicsState();

            PdfMatrix matrix = SvgHelper.GetTransform(previousAddress, nameCache.GetName("transform"));

            if (matrix != null)
            {
                address.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
            }

            XmlNode tmpNode = SvgHelper.ResolveClipPath(previousAddress, nameCache.GetName("clip-path"));

            if (tmpNode != null)
            {
                ApplyClipPath(address, previousAddress, tmpNode);
            }
        }

        private void BeginRect(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }

        private void BeginCircle(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }

        private void BeginEllipse(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }

        private void BeginLine(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }

        private void BeginPolyline(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }

        private void BeginPath(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }

        private void BeginImage(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }

        private void BeginText(PdfGraphics address, XmlNode previousAddress)
        {
            BeginDrawable(address, previousAddress);
        }
    }
}
