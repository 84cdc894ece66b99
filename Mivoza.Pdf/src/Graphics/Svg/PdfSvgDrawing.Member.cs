/*
 * Holds the per-drawing state shared by the loading, rendering and teardown code: the parsed SVG
 * document, a name cache for attribute lookups, the render flag, the record of pushed states and
 * the default fonts.
 */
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
        private XmlDocument svgDocument;

        private XmlNameCache nameCache;

        private bool rendered;

        private Dictionary<XmlNode, bool> pushedStateNodes;

        private string baseFolder;

        private PdfFont defaultRegularFont;

        private PdfFont defaultBoldFont;

        private PdfFont defaultItalicFont;

        private PdfFont defaultBoldItalicFont;
    }
}
