/*
 * Loads an SVG document into a form XObject and draws its elements with PDF graphics. The
 * constructors read the document through LoadDocument and record the folder that image references
 * are resolved against. Render runs RenderRoot at most once, guarded by the rendered flag.
 * DrawElement sends each element to one drawing method by its local name and passes the current
 * viewport size, against which rect and text resolve percentage lengths. Each drawing method reads
 * attributes through nameCache and SvgHelper, gets a pen and brush for the shape's bounding box,
 * and wraps any temporary transform, clip or transparency in a save and restore pair.
 */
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

        /// <summary>
        /// True once Render has run, whatever glyph index it was given.
        /// </summary>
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
            // DrawTextRun uses this object for regular runs. While a run is drawn it changes Size,
            // Underline and Strikethrough on it, then restores Size and sets both decorations to
            // false.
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
            // Used for runs whose weight counts as bold and whose style is neither italic nor
            // oblique.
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
            // Used for italic or oblique runs that are not bold.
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
            // Used when a run is both bold and italic or oblique.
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
            // Passes -1 as the glyph index, which Render hands straight to RenderRoot.
            Render(-1);
        }

        /// <summary>
        /// Renders once. Later calls do nothing, even if the default fonts have been changed since.
        /// </summary>
        internal void Render(int glyphIndex)
        {
            if (!rendered)
            {
                // The flag is set before RenderRoot starts, so a call that arrives while drawing
                // is still in progress also returns at once.
                rendered = true;

                RenderRoot(svgDocument.Root, glyphIndex);
            }
        }

        /// <summary>
        /// Drawing step for an element, run after its setup and before its children. Only svg
        /// returns a new size, which nested percentages then use.
        /// </summary>
        private PdfSize DrawElement(PdfGraphics graphics, XmlNode node, PdfSize viewportSize)
        {
            // Any name not listed, for example g or defs, draws nothing here and returns the
            // incoming size unchanged.
            switch (node.Name.LocalName)
            {
                case "svg":
                    // The new size becomes this method's return value, so it is the size this
                    // element's children receive.
                    viewportSize = ApplySvgViewport(graphics, node);
                    break;

                case "rect":
                    // Of the shapes, only rect and text are given the viewport size. The others
                    // read plain numbers.
                    DrawRect(graphics, node, viewportSize);
                    break;

                case "circle":
                    DrawCircle(graphics, node);
                    break;

                case "ellipse":
                    DrawEllipse(graphics, node);
                    break;

                case "line":
                    DrawLine(graphics, node);
                    break;

                case "polygon":
                    DrawPolyline(graphics, node, true);
                    break;

                case "polyline":
                    DrawPolyline(graphics, node, false);
                    break;

                case "path":
                    DrawPath(graphics, node);
                    break;

                case "image":
                    DrawImage(graphics, node);
                    break;

                case "text":
                    DrawText(graphics, node, viewportSize);
                    break;
            }

            return viewportSize;
        }

        private void DrawRect(PdfGraphics graphics, XmlNode node, PdfSize viewportSize)
        {
            bool isPercentX = false;

            // A missing x or y defaults to 0. isPercentX tells whether the value was given as a
            // percentage.
            double x = SvgHelper.GetNumberAttribute(node, nameCache.GetName("x"), 0, out isPercentX);

            if (isPercentX)
            {
                // A percentage is taken against the enclosing size. For example, x = 10% in a
                // 300-wide area gives 30.
                x = (x * viewportSize.Width / 100);
            }

            bool isPercentY = false;

            double y = SvgHelper.GetNumberAttribute(node, nameCache.GetName("y"), 0, out isPercentY);

            if (isPercentY)
            {
                y = (y * viewportSize.Height / 100);
            }

            bool isPercentWidth = false;

            // Width scales against the viewport width and height against the viewport height,
            // matching the axis of each attribute.
            double width = SvgHelper.GetNumberAttribute(node, nameCache.GetName("width"), 0, out isPercentWidth);

            if (isPercentWidth)
            {
                width = (width * viewportSize.Width / 100);
            }

            bool isPercentHeight = false;

            double height = SvgHelper.GetNumberAttribute(node, nameCache.GetName("height"), 0, out isPercentHeight);

            if (isPercentHeight)
            {
                height = (height * viewportSize.Height / 100);
            }

            // rx and ry are read through the overload without a percentage flag, so no viewport
            // scaling is applied to them.
            double rx = SvgHelper.GetNumberAttribute(node, nameCache.GetName("rx"), 0);
            double ry = SvgHelper.GetNumberAttribute(node, nameCache.GetName("ry"), 0);

            PdfPen pen = null;

            PdfBrush brush = null;

            // Pen and brush are resolved from stroke and fill for the rectangle's bounds even when
            // the size check below then skips drawing.
            SvgHelper.GetPenAndBrush(node, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(x, y, width, height), out pen, out brush);

            // A zero or negative width or height draws nothing.
            if (width > 0 && height > 0)
            {
                // If only one radius is positive, it is copied to the other, and then each is
                // capped at half of its side. For example, a 100x40 rect with rx = 30 and no ry
                // gets ry = 30, which is capped to 20, so DrawRoundRectangle receives 60 and 40.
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

                    // DrawRoundRectangle is given twice each radius.
                    graphics.DrawRoundRectangle(pen, brush, x, y, width, height, rx * 2, ry * 2);
                }
                else
                {
                    graphics.DrawRectangle(pen, brush, x, y, width, height);
                }
            }
        }

        private void DrawCircle(PdfGraphics graphics, XmlNode node)
        {
            // Missing attributes default to 0, so a circle without r draws nothing.
            double cx = SvgHelper.GetNumberAttribute(node, nameCache.GetName("cx"), 0);
            double cy = SvgHelper.GetNumberAttribute(node, nameCache.GetName("cy"), 0);

            double r = SvgHelper.GetNumberAttribute(node, nameCache.GetName("r"), 0);

            PdfPen pen = null;

            PdfBrush brush = null;

            // The bounds are the circle's enclosing square. For example, cx = 50, cy = 50 and r =
            // 20 give a box at 30,30 of size 40x40.
            SvgHelper.GetPenAndBrush(node, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(cx - r, cy - r, 2 * r, 2 * r), out pen, out brush);

            if (r > 0)
            {
                graphics.DrawEllipse(pen, brush, cx - r, cy - r, 2 * r, 2 * r);
            }
        }

        private void DrawEllipse(PdfGraphics graphics, XmlNode node)
        {
            // The bounds start at cx - rx, cy - ry and measure 2rx by 2ry.
            double cx = SvgHelper.GetNumberAttribute(node, nameCache.GetName("cx"), 0);
            double cy = SvgHelper.GetNumberAttribute(node, nameCache.GetName("cy"), 0);

            double rx = SvgHelper.GetNumberAttribute(node, nameCache.GetName("rx"), 0);
            double ry = SvgHelper.GetNumberAttribute(node, nameCache.GetName("ry"), 0);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(node, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(cx - rx, cy - ry, 2 * rx, 2 * ry), out pen, out brush);

            // Only rx is checked. An ellipse with ry zero or less but rx positive is still passed
            // to DrawEllipse.
            if (rx > 0)
            {
                graphics.DrawEllipse(pen, brush, cx - rx, cy - ry, 2 * rx, 2 * ry);
            }
        }

        private void DrawLine(PdfGraphics graphics, XmlNode node)
        {
            double x1 = SvgHelper.GetNumberAttribute(node, nameCache.GetName("x1"), 0);
            double y1 = SvgHelper.GetNumberAttribute(node, nameCache.GetName("y1"), 0);

            double x2 = SvgHelper.GetNumberAttribute(node, nameCache.GetName("x2"), 0);
            double y2 = SvgHelper.GetNumberAttribute(node, nameCache.GetName("y2"), 0);

            // The bounding box comes from the minimum and maximum of the end points, so an
            // axis-aligned line has a width or height of 0. For example, (10,5) to (2,5) gives a
            // box at 2,5 of size 8x0.
            double minX = Math.Min(x1, x2);
            double maxX = Math.Max(x1, x2);

            double minY = Math.Min(y1, y2);
            double maxY = Math.Max(y1, y2);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(node, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY), out pen, out brush);

            // DrawLine takes only the pen, and no length check is made before drawing.
            graphics.DrawLine(pen, x1, y1, x2, y2);
        }

        private void DrawPolyline(PdfGraphics graphics, XmlNode node, bool closed)
        {
            PdfPath path = new PdfPath();

            // A missing points attribute leaves an empty string, which splits into no tokens and
            // gives a path with no subpath.
            string pointsAttrib = "";

            if (node.Attributes.ContainsKey(nameCache.GetName("points")))
            {
                pointsAttrib = node.Attributes[nameCache.GetName("points")];
            }

            // Only whitespace separates tokens. So "10,20 30,40" gives the points (10,20) and
            // (30,40), while "10 20" gives the points (10,0) and (20,0).
            string[] pointsSplit = pointsAttrib.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            bool isFirst = true;

            for (int i = 0; i < pointsSplit.Length; i++)
            {
                // Each whitespace-separated token is read as an "x,y" pair. A token without a
                // comma gives y = 0, and text that cannot be parsed gives 0.
                string[] pointItem = pointsSplit[i].Split(new char[] { ',' });

                double x = 0;

                // Invariant culture makes the dot the decimal point whatever the machine's locale,
                // so a comma is never read as part of a number.
                double.TryParse(pointItem[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);

                double y = 0;

                if (pointItem.Length > 1)
                {
                    double.TryParse(pointItem[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                }

                if (isFirst)
                {
                    // The first point starts the subpath, and every later point adds a straight
                    // segment from the point before it.
                    path.StartSubpath(x, y);

                    isFirst = false;
                }
                else
                {
                    path.AddLineTo(x, y);
                }
            }

            if (closed)
            {
                // For a polygon this runs even when no point was read.
                path.CloseSubpath();
            }

            PdfPen pen = null;

            PdfBrush brush = null;

            // The bounds come from the finished path, so pen and brush are resolved only after all
            // points are added.
            SvgHelper.GetPenAndBrush(node, nameCache.GetName("stroke"), nameCache.GetName("fill"), path.PathBounds, out pen, out brush);

            graphics.DrawPath(pen, brush, path);
        }

        private void DrawPath(PdfGraphics graphics, XmlNode node)
        {
            // Path opacity is applied here, as a plain fraction or a percentage divided by 100.
            // DeploySelection may already have applied the same attribute in the enclosing state.
            string strokeOpacityAttrib = SvgHelper.GetPresentationValue(node, nameCache.GetName("stroke-opacity"));

            double strokeOpacity = 1;

            bool isPercent;

            // An empty value keeps 1, which is opaque. For example, "50%" parses to 50 with
            // isPercent set and becomes 0.5, while "0.4" stays 0.4.
            if (strokeOpacityAttrib.Length > 0)
            {
                isPercent = false;

                strokeOpacity = SvgHelper.ParseLength(strokeOpacityAttrib, strokeOpacity, out isPercent);

                if (isPercent)
                {
                    strokeOpacity /= 100;
                }
            }

            string fillOpacityAttrib = SvgHelper.GetPresentationValue(node, nameCache.GetName("fill-opacity"));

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

            // A state is created only when some opacity is below 1. Both alphas are then set, and
            // the one not given stays 1.
            if (strokeOpacity < 1 || fillOpacity < 1)
            {
                transparencyState = new PdfExtendedGraphicState();

                transparencyState.StrokeAlpha = strokeOpacity;
                transparencyState.FillAlpha = fillOpacity;
            }

            PdfPath path = new PdfPath();

            string dAttrib = "";

            if (node.Attributes.ContainsKey(nameCache.GetName("d")))
            {
                dAttrib = node.Attributes[nameCache.GetName("d")];
            }

            // An empty or missing d attribute draws nothing.
            if (dAttrib.Length == 0)
            {
                return;
            }

            PdfPath activity = new PdfPath();

            // ParsePathData fills activity from the d string, and pen and brush then use the
            // bounds of the result.
            ParsePathData(activity, dAttrib);

            PdfPen pen = null;

            PdfBrush brush = null;

            SvgHelper.GetPenAndBrush(node, nameCache.GetName("stroke"), nameCache.GetName("fill"), activity.PathBounds, out pen, out brush);

            if (transparencyState != null)
            {
                // The save and restore enclose only this path, so its alphas do not carry over to
                // elements drawn after it.
                graphics.SaveGraphicsState();
                graphics.SetExtendedGraphicState(transparencyState);
            }

            graphics.DrawPath(pen, brush, activity);

            if (transparencyState != null)
            {
                graphics.RestoreGraphicsState();
            }
        }

        /// <summary>
        /// Draws an image clipped to its width and height, which default to 1. preserveAspectRatio
        /// decides how the image is fitted and where it is placed.
        /// </summary>
        private void DrawImage(PdfGraphics graphics, XmlNode node)
        {
            double width = SvgHelper.GetNumberAttribute(node, nameCache.GetName("width"), 1);
            double height = SvgHelper.GetNumberAttribute(node, nameCache.GetName("height"), 1);

            double outWidth = width;
            double outHeight = height;

            // This save covers the clip and any alignment translation below, and the restore at
            // the end removes them.
            graphics.SaveGraphicsState();

            PdfPath clipPath = new PdfPath();

            // The clip and the image both start at 0,0 of the current coordinates. The x and y
            // attributes are not read here.
            clipPath.AddRectangle(0, 0, width, height);

            graphics.SetClip(clipPath);

            // baseFolder is passed as it is, and it is null for a drawing loaded from a stream.
            PdfImage pdfImage = SvgHelper.LoadImage(node, nameCache.GetName("xlink:href"), baseFolder);

            if (pdfImage != null)
            {
                double imgWidth = pdfImage.Width;
                double imgHeight = pdfImage.Height;

                string aspectRatio = null;

                // Without preserveAspectRatio, outWidth and outHeight stay equal to the box, so
                // the image is stretched to fill it.
                node.Attributes.TryGetValue(nameCache.GetName("preserveAspectRatio"), out aspectRatio);

                if (aspectRatio != null)
                {
                    // Tokens are split on single spaces. With three or more tokens, the second is
                    // the align value and the third is meet or slice, and the first is ignored.
                    // Two tokens are either defer plus align, or align plus meet or slice. One
                    // token is the align value alone. For example, "xMidYMid slice" gives align
                    // xMidYMid with slice.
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

                    // An align of none, or an empty align from an empty attribute, also leaves the
                    // image stretched to the box.
                    if (align != "none")
                    {
                        if (align != "")
                        {
                            // Both ratios are width over height. Any meetOrSlice other than
                            // exactly meet is treated as slice.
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
                                        // Min alignment leaves the image at the left edge. An
                                        // align value not listed in this switch also gets no shift
                                        // but still keeps the scaled size.
                                        case "xMinYMin":
                                        case "xMinYMid":
                                        case "xMinYMax":

                                            break;

                                        case "xMidYMin":
                                        case "xMidYMid":
                                        case "xMidYMax":
                                            graphics.TranslateTransform((width - outWidth) / 2, 0);
                                            break;

                                        case "xMaxYMin":
                                        case "xMaxYMid":
                                        case "xMaxYMax":
                                            graphics.TranslateTransform(width - outWidth, 0);
                                            break;
                                    }
                                }
                                else
                                {
                                    // The box is relatively taller than the image, or shaped the
                                    // same, so the width fills it. For example, a 100x200 box with
                                    // a 1:1 image gives 100x100, and YMid shifts it down by (200 -
                                    // 100) / 2 = 50.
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
                                            graphics.TranslateTransform(0, (height - outHeight) / 2);
                                            break;

                                        case "xMinYMax":
                                        case "xMidYMax":
                                        case "xMaxYMax":
                                            graphics.TranslateTransform(0, height - outHeight);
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
                                    // The box is relatively narrower than the image, so the height
                                    // fills it and the width overflows, and xMid then gives a
                                    // negative shift. For example, a 100x100 box with a 2:1 image
                                    // gives 200x100 and a shift of (100 - 200) / 2 = -50.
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
                                            graphics.TranslateTransform((width - outWidth) / 2, 0);
                                            break;

                                        case "xMaxYMin":
                                        case "xMaxYMid":
                                        case "xMaxYMax":
                                            graphics.TranslateTransform(width - outWidth, 0);
                                            break;
                                    }
                                }
                                else
                                {
                                    // Here the width fills the box and the height overflows. For
                                    // example, a 200x100 box with a 1:1 image gives 200x200, and
                                    // YMid shifts it by (100 - 200) / 2 = -50.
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
                                            graphics.TranslateTransform(0, (height - outHeight) / 2);
                                            break;

                                        case "xMinYMax":
                                        case "xMidYMax":
                                        case "xMaxYMax":
                                            graphics.TranslateTransform(0, height - outHeight);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The image is drawn at the origin of the possibly translated coordinates and
                // scaled to outWidth by outHeight. The clip hides anything beyond width by height.
                graphics.DrawImage(pdfImage, 0, 0, outWidth, outHeight);
            }

            // Pairs with the save above. It runs even when the image could not be loaded.
            graphics.RestoreGraphicsState();
        }

        /// <summary>
        /// Lays out each child run of a text element in turn. Each child's width and dy are added
        /// to the running x and y of the next one.
        /// </summary>
        private void DrawText(PdfGraphics graphics, XmlNode node, PdfSize viewportSize)
        {
            bool isPercentX = false;

            // Percentages on the text element's own x and y resolve against the viewport size
            // passed in.
            double x = SvgHelper.GetNumberAttribute(node, nameCache.GetName("x"), 0, out isPercentX);

            if (isPercentX)
            {
                x = (x * viewportSize.Width / 100);
            }

            bool isPercentY = false;

            double y = SvgHelper.GetNumberAttribute(node, nameCache.GetName("y"), 0, out isPercentY);

            if (isPercentY)
            {
                y = (y * viewportSize.Height / 100);
            }

            PdfSize advance = new PdfSize(0, 0);

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                // A child's own x or y replaces the running position, and otherwise the position
                // carried from the previous run is kept. For example, text with x = 10 and a first
                // run with dx 5 and a measured width of 40 starts the second run at 10 + 5 + 40 =
                // 55.
                x = SvgHelper.GetNumberAttribute(node.ChildNodes[i], nameCache.GetName("x"), x);

                y = SvgHelper.GetNumberAttribute(node.ChildNodes[i], nameCache.GetName("y"), y);

                // A run skipped for a non-positive font size returns 0 by 0, so its dx and dy do
                // not carry forward.
                advance = DrawTextRun(graphics, node.ChildNodes[i], x, y);

                x += advance.Width;

                y += advance.Height;
            }
        }

        /// <summary>
        /// Draws one text run. Its x and y default to the values passed in, dx and dy are added on
        /// top, and the run is drawn only when font-size is positive.
        /// </summary>
        private PdfSize DrawTextRun(PdfGraphics graphics, XmlNode node, double x, double y)
        {
            // A transform on the run applies to this run only. When no matrix results, no state is
            // saved and none is restored.
            PdfMatrix matrix = SvgHelper.GetTransform(node, nameCache.GetName("transform"));

            if (matrix != null)
            {
                graphics.SaveGraphicsState();

                graphics.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
            }

            PdfSize size = new PdfSize(0, 0);

            // x and y fall back to the values passed in, which DrawText has already taken from
            // this same node.
            x = SvgHelper.GetNumberAttribute(node, nameCache.GetName("x"), x);

            y = SvgHelper.GetNumberAttribute(node, nameCache.GetName("y"), y);

            double dx = SvgHelper.GetNumberAttribute(node, nameCache.GetName("dx"), 0);

            double dy = SvgHelper.GetNumberAttribute(node, nameCache.GetName("dy"), 0);

            x += dx;

            y += dy;

            #region font attributes

            // A missing font-size leaves 0, which skips all drawing for this run.
            string fontSizeAttrib = SvgHelper.GetPresentationValue(node, nameCache.GetName("font-size"));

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

                // A missing or unrecognised text-anchor keeps Left.
                switch (SvgHelper.GetPresentationValue(node, nameCache.GetName("text-anchor")))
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

                // dominant-baseline takes priority, and alignment-baseline is read only when it
                // gives an empty value. Any other value keeps Bottom.
                string valign = SvgHelper.GetPresentationValue(node, nameCache.GetName("dominant-baseline"));

                if (valign == "")
                {
                    valign = SvgHelper.GetPresentationValue(node, nameCache.GetName("alignment-baseline"));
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

                string fontStyleAttrib = SvgHelper.GetPresentationValue(node, nameCache.GetName("font-style"));

                bool isItalic = fontStyleAttrib == "italic" || fontStyleAttrib == "oblique";

                string fontWeightAttrib = SvgHelper.GetPresentationValue(node, nameCache.GetName("font-weight"));

                // Weights are compared as exact strings, so 550 and lighter are not bold, while
                // bolder always is.
                bool isBold = (fontWeightAttrib == "bold" || fontWeightAttrib == "bolder" ||
                               fontWeightAttrib == "600" || fontWeightAttrib == "700" ||
                               fontWeightAttrib == "800" || fontWeightAttrib == "900");

                // Bold with italic is checked first, so a run that is both never falls to the
                // bold-only or italic-only font.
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

                // The value is matched as a whole string, so only one decoration applies per run,
                // and "underline line-through" sets neither.
                switch (SvgHelper.GetPresentationValue(node, nameCache.GetName("text-decoration")))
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

                // The bounds use the width of the text without the trailing space and the font
                // size as height, starting at the run's displaced x and y.
                SvgHelper.GetPenAndBrush(node, nameCache.GetName("stroke"), nameCache.GetName("fill"), new PdfVisualRectangle(x, y, currentFont.GetTextWidth(node.Content), fontSize), out pen, out brush);

                /*draw the string */

                PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();

                #region PdfStringLayoutOptions

                // This position already includes dx and dy.
                layoutOptions.X = x;

                layoutOptions.Y = y;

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
                graphics.DrawString(node.Content + " ", appearanceOptions, layoutOptions);

                // The width is measured with the same trailing space that was drawn, so the
                // advance matches the drawn text.
                double tWidth = currentFont.GetTextWidth(node.Content + " ");

                // dx is added to the width because DrawText adds the returned size to the position
                // before dx was applied.
                size.Width = dx + tWidth;

                // Only dy is returned as height, so runs move down only by their own shifts.
                size.Height = dy;

                // Size goes back to its saved value, but Underline and Strikethrough are set to
                // false rather than to their earlier values.
                currentFont.Size = cachedFontSize;

                currentFont.Underline = false;

                currentFont.Strikethrough = false;
            }

            // This restore pairs with the save made when the transform parsed to a matrix.
            if (matrix != null)
            {
                graphics.RestoreGraphicsState();
            }

            #endregion

            // The size is 0 by 0 when nothing was drawn.
            return size;
        }
    }
}
