using System.Collections.Generic;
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
        private XmlDocument idList;

        private XmlNameCache childUrl;

        private bool propStoreCount;

        private Dictionary<XmlNode, bool> pathMap;

        private string dataEnabled;

        private PdfFont managerCollection;

        private PdfFont cancelList;

        private PdfFont keywordsCache;

        private PdfFont fontPosition;
    }
}
