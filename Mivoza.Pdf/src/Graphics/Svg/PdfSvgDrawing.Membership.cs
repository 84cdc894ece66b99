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
        private void BatchBuildRegistry(PdfGraphics address, XmlNode previousAddress)
        {
            switch (previousAddress.Name.LocalName)
            {
                case "svg":
                    CheckDrive(address, previousAddress);
                    break;

                case "g":
                    EnableImage(address, previousAddress);
                    break;

                case "rect":
                    GenerateEditor(address, previousAddress);
                    break;

                case "circle":
                    CloseSelection(address, previousAddress);
                    break;

                case "ellipse":
                    SplitEditor(address, previousAddress);
                    break;

                case "line":
                    RemoveProject(address, previousAddress);
                    break;

                case "polygon":
                case "polyline":
                    EnableContext(address, previousAddress);
                    break;

                case "path":
                    OrderDialog(address, previousAddress);
                    break;

                case "image":
                    FindWindow(address, previousAddress);
                    break;

                case "text":
                    UncheckClient(address, previousAddress);
                    break;
            }
        }

        /// <summary>
        /// Setup for a group. It always saves state so ResolveLine's restore is always balanced,
        /// and the transform is applied before the clip, so the clip is in group units.
        /// </summary>
        private void EnableImage(PdfGraphics address, XmlNode previousAddress)
        {
            address.SaveGraphicsState();

            PdfMatrix matrix = SvgHelper.GetTransform(previousAddress, childUrl.GetName("transform"));

            if (matrix != null)
            {
                address.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
            }

            XmlNode tmpNode = SvgHelper.ResolveClipPath(previousAddress, childUrl.GetName("clip-path"));

            if (tmpNode != null)
            {
                ExitMenuItem(address, previousAddress, tmpNode);
            }
        }

        private void GenerateEditor(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }

        private void CloseSelection(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }

        private void SplitEditor(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }

        private void RemoveProject(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }

        private void EnableContext(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }

        private void OrderDialog(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }

        private void FindWindow(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }

        private void UncheckClient(PdfGraphics address, XmlNode previousAddress)
        {
            DeploySelection(address, previousAddress);
        }
    }
}
