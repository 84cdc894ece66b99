using System;
using System.Globalization;
using System.IO;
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
        /// Initializes a new instance of the PdfSvgDrawing class.
        /// </summary>
        public PdfSvgDrawing(string fileName) : base(1, 1)
        {
            // The file is open only during loading. The document is fully read into memory before
            // it is disposed.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Folder used to resolve relative image references. It is null for the stream
                // constructor, where no folder is known.
                baseFolder = Path.GetDirectoryName(fileName) + "\\";

                LoadDocument(stream);
            }
        }

        /// <summary>
        /// Initializes a new instance of the PdfSvgDrawing class.
        /// </summary>
        public PdfSvgDrawing(Stream stream) : base(1, 1)
        {
            LoadDocument(stream);
            baseFolder = null;
        }

        internal bool IsRendered
        {
            get
            {
                return rendered;
            }
        }

        /// <summary>
        /// Gets or sets the default regular font.
        /// </summary>
        public PdfFont DefaultRegularFont
        {
            set
            {
                defaultRegularFont = value;
            }
            get
            {
                return defaultRegularFont;
            }
        }

        /// <summary>
        /// Gets or sets the default bold font.
        /// </summary>
        public PdfFont DefaultBoldFont
        {
            set
            {
                defaultBoldFont = value;
            }
            get
            {
                return defaultBoldFont;
            }
        }

        /// <summary>
        /// Gets or sets the default italic font.
        /// </summary>
        public PdfFont DefaultItalicFont
        {
            set
            {
                defaultItalicFont = value;
            }
            get
            {
                return defaultItalicFont;
            }
        }

        /// <summary>
        /// Gets or sets the default bold italic font.
        /// </summary>
        public PdfFont DefaultBoldItalicFont
        {
            set
            {
                defaultBoldItalicFont = value;
            }
            get
            {
                return defaultBoldItalicFont;
            }
        }

        /// <summary>
        /// Renders the SVG drawing.
        /// </summary>
        public void RenderSvgDrawing()
        {
            Render(-1);
        }

        /// <summary>
        /// Renders once. Later calls do nothing, even if the default fonts have been changed since.
        /// </summary>
        internal void Render(int address)
        {
            if (!rendered)
            {
                rendered = true;

                RenderRoot(svgDocument.Root, address);
            }
        }

        /// <summary>
        /// Drawing step for an element, run after its setup and before its children. Only svg
        /// returns a new size, which nested percentages then use.
        /// </summary>
        private PdfSize DrawElement(PdfGraphics address, XmlNode previousAddress, PdfSize outputMap)
        {
            switch (previousAddress.Name.LocalName)
            {
                case "svg":
                    outputMap = ApplySvgViewport(address, previousAddress);
                    break;

                case "rect":
                    DrawRect(address, previousAddress, outputMap);
                    break;

                case "circle":
                    DrawCircle(address, previousAddress);
                    break;

                case "ellipse":
                    DrawEllipse(address, previousAddress);
                    break;

                case "line":
                    DrawLine(address, previousAddress);
                    break;

                case "polygon":
                    DrawPolyline(address, previousAddress, true);
                    break;

                case "polyline":
                    DrawPolyline(address, previousAddress, false);
                    break;

                case "path":
                    DrawPath(address, previousAddress);
                    break;

                case "image":
                    DrawImage(address, previousAddress);
                    break;

                case "text":
                    DrawText(address, previousAddress, outputMap);
                    break;
            }

            return outputMap;
        }

        private void DrawRect(PdfGraphics address, XmlNode previousAddress, PdfSize outputMap)
        {
            bool isPercentX = false;

            double x = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("x"), 0, out isPercentX);

            if (isPercentX)
            {
                // A percentage is taken against the enclosing size. For example, x = 10% in a
                // 300-wide area gives 30.
                x = (x * outputMap.Width / 100);
            }

            bool isPercentY = false;

            double y = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("y"), 0, out isPercentY);

            if (isPercentY)
            {
                y = (y * outputMap.Height / 100);
            }

            bool isPercentWidth = false;

            double width = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("width"), 0, out isPercentWidth);

            if (isPercentWidth)
            {
                width = (width * outputMap.Width / 100);
            }

            bool isPercentHeight = false;

            double height = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("height"), 0, out isPercentHeight);

            if (isPercentHeight)
            {
                height = (height * outputMap.Height / 100);
            }

            double rx = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("rx"), 0);
            double ry = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("ry"), 0);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(previousAddress, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(x, y, width, height), out pen, out brush);

            if (width > 0 && height > 0)
            {
                if (rx > 0 || ry > 0)
                {
                    if (rx <= 0)
                    {
                        rx = ry;
                    }

                    if (ry <= 0)
                    {
                        ry = rx;
                    }

                    if (rx > width / 2)
                    {
                        rx = width / 2;
                    }

                    if (ry > height / 2)
                    {
                        ry = height / 2;
                    }

                    address.DrawRoundRectangle(pen, brush, x, y, width, height, rx * 2, ry * 2);
                }
                else
                {
                    address.DrawRectangle(pen, brush, x, y, width, height);
                }
            }
        }

        private void DrawCircle(PdfGraphics address, XmlNode previousAddress)
        {
            double cx = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("cx"), 0);
            double cy = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("cy"), 0);

            double r = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("r"), 0);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(previousAddress, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(cx - r, cy - r, 2 * r, 2 * r), out pen, out brush);

            if (r > 0)
            {
                address.DrawEllipse(pen, brush, cx - r, cy - r, 2 * r, 2 * r);
            }
        }

        private void DrawEllipse(PdfGraphics address, XmlNode previousAddress)
        {
            double cx = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("cx"), 0);
            double cy = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("cy"), 0);

            double rx = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("rx"), 0);
            double ry = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("ry"), 0);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(previousAddress, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(cx - rx, cy - ry, 2 * rx, 2 * ry), out pen, out brush);

            // Only rx is checked. An ellipse with ry zero or less but rx positive is still passed
            // to DrawEllipse.
            if (rx > 0)
            {
                address.DrawEllipse(pen, brush, cx - rx, cy - ry, 2 * rx, 2 * ry);
            }
        }

        private void DrawLine(PdfGraphics address, XmlNode previousAddress)
        {
            double x1 = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("x1"), 0);
            double y1 = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("y1"), 0);

            double x2 = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("x2"), 0);
            double y2 = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("y2"), 0);

            double minX = Math.Min(x1, x2);
            double maxX = Math.Max(x1, x2);

            double minY = Math.Min(y1, y2);
            double maxY = Math.Max(y1, y2);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(previousAddress, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY), out pen, out brush);

            address.DrawLine(pen, x1, y1, x2, y2);
        }

        private void DrawPolyline(PdfGraphics address, XmlNode previousAddress, bool outputMap)
        {
            PdfPath path = new PdfPath();

            string pointsAttrib = "";

            if (previousAddress.Attributes.ContainsKey(nameCache.GetName("points")))
            {
                pointsAttrib = previousAddress.Attributes[nameCache.GetName("points")];
            }

            string[] pointsSplit = pointsAttrib.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            bool isFirst = true;

            for (int i = 0; i < pointsSplit.Length; i++)
            {
                // Each whitespace-separated token is read as an "x,y" pair. A token without a
                // comma gives y = 0, and text that cannot be parsed gives 0.
                string[] pointItem = pointsSplit[i].Split(new char[] { ',' });

                double x = 0;

                double.TryParse(pointItem[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);

                double y = 0;

                if (pointItem.Length > 1)
                {
                    double.TryParse(pointItem[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                }

                if (isFirst)
                {
                    path.StartSubpath(x, y);

                    isFirst = false;
                }
                else
                {
                    path.AddLineTo(x, y);
                }
            }

            if (outputMap)
            {
                path.CloseSubpath();
            }

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(previousAddress, nameCache.GetName("stroke"), nameCache.GetName("fill"), path.PathBounds, out pen, out brush);

            address.DrawPath(pen, brush, path);
        }

        private void DrawPath(PdfGraphics address, XmlNode previousAddress)
        {
            // Path opacity is applied here, as a plain fraction or a percentage divided by 100.
            // DeploySelection may already have applied the same attribute in the enclosing state.
            string strokeOpacityAttrib = SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("stroke-opacity"));

            double strokeOpacity = 1;

            bool isPercent;

            if (strokeOpacityAttrib.Length > 0)
            {
                isPercent = false;

                strokeOpacity = SvgHelper.ParseLength(strokeOpacityAttrib, strokeOpacity, out isPercent);

                if (isPercent)
                {
                    strokeOpacity /= 100;
                }
            }

            string fillOpacityAttrib = SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("fill-opacity"));

            double fillOpacity = 1;

            if (fillOpacityAttrib.Length > 0)
            {
                isPercent = false;

                fillOpacity = SvgHelper.ParseLength(fillOpacityAttrib, fillOpacity, out isPercent);

                if (isPercent)
                {
                    fillOpacity /= 100;
                }
            }

            PdfExtendedGraphicState transparencyState = null;

            if (strokeOpacity < 1 || fillOpacity < 1)
            {
                transparencyState = new PdfExtendedGraphicState();

                transparencyState.StrokeAlpha = strokeOpacity;
                transparencyState.FillAlpha = fillOpacity;
            }

            PdfPath path = new PdfPath();

            string dAttrib = "";

            if (previousAddress.Attributes.ContainsKey(nameCache.GetName("d")))
            {
                dAttrib = previousAddress.Attributes[nameCache.GetName("d")];
            }

            // An empty or missing d attribute draws nothing.
            if (dAttrib.Length == 0)
            {
                return;
            }

            PdfPath activity = new PdfPath();

            ParsePathData(activity, dAttrib);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(previousAddress, nameCache.GetName("stroke"), nameCache.GetName("fill"), activity.PathBounds, out pen, out brush);

            if (transparencyState != null)
            {
                address.SaveGraphicsState();
                address.SetExtendedGraphicState(transparencyState);
            }

            address.DrawPath(pen, brush, activity);

            if (transparencyState != null)
            {
                address.RestoreGraphicsState();
            }
        }

        /// <summary>
        /// Draws an image clipped to its width and height, which default to 1. preserveAspectRatio
        /// decides how the image is fitted and where it is placed.
        /// </summary>
        private void DrawImage(PdfGraphics address, XmlNode previousAddress)
        {
            double width = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("width"), 1);
            double height = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("height"), 1);

            double outWidth = width;
            double outHeight = height;

            address.SaveGraphicsState();

            PdfPath clipPath = new PdfPath();

            clipPath.AddRectangle(0, 0, width, height);

            address.SetClip(clipPath);

            PdfImage pdfImage = SvgHelper.LoadImage(previousAddress, nameCache.GetName("xlink:href"), baseFolder);

            if (pdfImage != null)
            {
                double imgWidth = pdfImage.Width;
                double imgHeight = pdfImage.Height;

                string aspectRatio = null;

                previousAddress.Attributes.TryGetValue(nameCache.GetName("preserveAspectRatio"), out aspectRatio);

                if (aspectRatio != null)
                {
                    string[] attributeParams = aspectRatio.Split(new char[] { ' ' });

                    string align = "none";
                    string meetOrSlice = "meet";

                    if (attributeParams.Length >= 3)
                    {
                        align = attributeParams[1].Trim();
                        meetOrSlice = attributeParams[2].Trim();
                    }
                    else
                        if (attributeParams.Length == 2)
                    {
                        if (attributeParams[0].Trim() == "defer")
                        {
                            align = attributeParams[1].Trim();
                        }
                        else
                        {
                            align = attributeParams[0].Trim();
                            meetOrSlice = attributeParams[1].Trim();
                        }
                    }
                    else
                        if (attributeParams.Length == 1)
                    {
                        align = attributeParams[0].Trim();
                    }

                    if (align != "none")
                    {
                        if (align != "")
                        {
                            double imgRatio = imgWidth / imgHeight;

                            double svgRatio = width / height;

                            if (meetOrSlice == "meet")
                            {
                                // For "meet", the image height fills the box when the box is
                                // relatively wider than the image. For example, a 200x100 box with
                                // a 1:1 image gives a 100x100 image, offset (200 - 100) / 2 = 50
                                // for xMid.
                                if (svgRatio > imgRatio)
                                {
                                    outHeight = height;
                                    outWidth = outHeight * imgRatio;

                                    /* align values */

                                    switch (align)
                                    {
                                        case "xMinYMin":
                                        case "xMinYMid":
                                        case "xMinYMax":

                                            break;

                                        case "xMidYMin":
                                        case "xMidYMid":
                                        case "xMidYMax":
                                            address.TranslateTransform((width - outWidth) / 2, 0);
                                            break;

                                        case "xMaxYMin":
                                        case "xMaxYMid":
                                        case "xMaxYMax":
                                            address.TranslateTransform(width - outWidth, 0);
                                            break;
                                    }
                                }
                                else
                                {
                                    outWidth = width;
                                    outHeight = outWidth / imgRatio;

                                    /* align values */

                                    switch (align)
                                    {
                                        case "xMinYMin":
                                        case "xMidYMin":
                                        case "xMaxYMin":

                                            break;

                                        case "xMinYMid":
                                        case "xMidYMid":
                                        case "xMaxYMid":
                                            address.TranslateTransform(0, (height - outHeight) / 2);
                                            break;

                                        case "xMinYMax":
                                        case "xMidYMax":
                                        case "xMaxYMax":
                                            address.TranslateTransform(0, height - outHeight);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // "slice" uses the opposite comparison, so the image covers the
                                // box and the clip trims what overflows.
                                if (svgRatio < imgRatio)
                                {
                                    outHeight = height;
                                    outWidth = outHeight * imgRatio;

                                    /* align values */

                                    switch (align)
                                    {
                                        case "xMinYMin":
                                        case "xMinYMid":
                                        case "xMinYMax":

                                            break;

                                        case "xMidYMin":
                                        case "xMidYMid":
                                        case "xMidYMax":
                                            address.TranslateTransform((width - outWidth) / 2, 0);
                                            break;

                                        case "xMaxYMin":
                                        case "xMaxYMid":
                                        case "xMaxYMax":
                                            address.TranslateTransform(width - outWidth, 0);
                                            break;
                                    }
                                }
                                else
                                {
                                    outWidth = width;
                                    outHeight = outWidth / imgRatio;

                                    /* align values */

                                    switch (align)
                                    {
                                        case "xMinYMin":
                                        case "xMidYMin":
                                        case "xMaxYMin":

                                            break;

                                        case "xMinYMid":
                                        case "xMidYMid":
                                        case "xMaxYMid":
                                            address.TranslateTransform(0, (height - outHeight) / 2);
                                            break;

                                        case "xMinYMax":
                                        case "xMidYMax":
                                        case "xMaxYMax":
                                            address.TranslateTransform(0, height - outHeight);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                address.DrawImage(pdfImage, 0, 0, outWidth, outHeight);
            }

            // Pairs with the save above. It runs even when the image could not be loaded.
            address.RestoreGraphicsState();
        }

        /// <summary>
        /// Lays out each child run of a text element in turn. Each child's width and dy are added
        /// to the running x and y of the next one.
        /// </summary>
        private void DrawText(PdfGraphics address, XmlNode previousAddress, PdfSize outputMap)
        {
            bool isPercentX = false;

            double x = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("x"), 0, out isPercentX);

            if (isPercentX)
            {
                x = (x * outputMap.Width / 100);
            }

            bool isPercentY = false;

            double y = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("y"), 0, out isPercentY);

            if (isPercentY)
            {
                y = (y * outputMap.Height / 100);
            }

            PdfSize advance = new PdfSize(0, 0);

            for (int i = 0; i < previousAddress.ChildNodes.Count; i++)
            {
                x = SvgHelper.GetNumberAttribute(previousAddress.ChildNodes[i], nameCache.GetName("x"), x);

                y = SvgHelper.GetNumberAttribute(previousAddress.ChildNodes[i], nameCache.GetName("y"), y);

                advance = DrawTextRun(address, previousAddress.ChildNodes[i], x, y);

                x += advance.Width;

                y += advance.Height;
            }
        }

        /// <summary>
        /// Draws one text run. Its x and y default to the values passed in, dx and dy are added on
        /// top, and the run is drawn only when font-size is positive.
        /// </summary>
        private PdfSize DrawTextRun(PdfGraphics address, XmlNode previousAddress, double outputMap, double containerSet)
        {
            PdfMatrix matrix = SvgHelper.GetTransform(previousAddress, nameCache.GetName("transform"));

            if (matrix != null)
            {
                address.SaveGraphicsState();

                address.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
            }

            PdfSize size = new PdfSize(0, 0);

            outputMap = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("x"), outputMap);

            containerSet = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("y"), containerSet);

            double dx = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("dx"), 0);

            double dy = SvgHelper.GetNumberAttribute(previousAddress, nameCache.GetName("dy"), 0);

            outputMap += dx;

            containerSet += dy;

            #region font attributes

            string fontSizeAttrib = SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("font-size"));

            double fontSize = 0;

            if (fontSizeAttrib.Length > 0)
            {
                fontSize = SvgHelper.ParseLength(fontSizeAttrib, fontSize);
            }

            /* preparing the font */

            if (fontSize > 0)
            {
                /* Horizontal alignment */

                PdfStringHorizontalAlign hAlign = PdfStringHorizontalAlign.Left;

                switch (SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("text-anchor")))
                {
                    case "start":
                        hAlign = PdfStringHorizontalAlign.Left;
                        break;

                    case "middle":
                        hAlign = PdfStringHorizontalAlign.Center;
                        break;

                    case "end":
                        hAlign = PdfStringHorizontalAlign.Right;
                        break;
                }

                /* Vertical alignment */

                PdfStringVerticalAlign vAlign = PdfStringVerticalAlign.Bottom;

                string valign = SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("dominant-baseline"));

                if (valign == "")
                {
                    valign = SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("alignment-baseline"));
                }

                switch (valign)
                {
                    case "baseline":
                        vAlign = PdfStringVerticalAlign.Bottom;
                        break;

                    case "middle":
                    case "central":
                        vAlign = PdfStringVerticalAlign.Middle;
                        break;

                    case "hanging":
                        vAlign = PdfStringVerticalAlign.Top;
                        break;
                }

                // Bold and italic choose one of the four default fonts. A weight of 600 or more
                // counts as bold, and oblique counts as italic.
                PdfFont currentFont = defaultRegularFont;

                string fontStyleAttrib = SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("font-style"));

                bool isItalic = fontStyleAttrib == "italic" || fontStyleAttrib == "oblique";

                string fontWeightAttrib = SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("font-weight"));

                bool isBold = (fontWeightAttrib == "bold" || fontWeightAttrib == "bolder" ||
                               fontWeightAttrib == "600" || fontWeightAttrib == "700" ||
                               fontWeightAttrib == "800" || fontWeightAttrib == "900");

                if (isBold && isItalic)
                {
                    currentFont = defaultBoldItalicFont;
                }
                else
                    if (isBold)
                {
                    currentFont = defaultBoldFont;
                }
                else
                        if (isItalic)
                {
                    currentFont = defaultItalicFont;
                }

                // The default fonts are shared objects. Size and decorations are changed for this
                // run and reset afterwards, so later runs do not inherit them.
                double cachedFontSize = currentFont.Size;

                currentFont.Size = fontSize;

                switch (SvgHelper.GetPresentationValue(previousAddress, nameCache.GetName("text-decoration")))
                {
                    case "underline":
                        currentFont.Underline = true;
                        break;
                    case "line-through":
                        currentFont.Strikethrough = true;
                        break;
                }

                PdfPen pen = null;

                PdfBrush brush = null;

                SvgHelper.GetPenAndBrush(previousAddress, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(outputMap, containerSet, currentFont.GetTextWidth(previousAddress.Content), fontSize), out pen, out brush);

                /*draw the string */

                PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();

                #region PdfStringLayoutOptions

                layoutOptions.X = outputMap;

                layoutOptions.Y = containerSet;

                layoutOptions.HorizontalAlign = hAlign;

                layoutOptions.VerticalAlign = vAlign;

                #endregion

                PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();

                #region PdfStringAppearanceOptions

                appearanceOptions.Font = currentFont;

                appearanceOptions.Brush = brush;

                appearanceOptions.Pen = pen;

                #endregion

                // A trailing space is drawn and measured, so consecutive runs do not touch each
                // other.
                address.DrawString(previousAddress.Content + " ", appearanceOptions, layoutOptions);

                double tWidth = currentFont.GetTextWidth(previousAddress.Content + " ");

                size.Width = dx + tWidth;

                size.Height = dy;

                currentFont.Size = cachedFontSize;

                currentFont.Underline = false;

                currentFont.Strikethrough = false;
            }

            // This restore pairs with the save made when the transform parsed to a matrix.
            if (matrix != null)
            {
                address.RestoreGraphicsState();
            }

            #endregion

            return size;
        }
    }
}
