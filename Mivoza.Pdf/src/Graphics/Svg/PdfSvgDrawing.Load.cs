/*
 * Loads an SVG document from a stream and turns its root element, child elements and path data
 * into drawing operations on this form XObject's graphics. LoadDocument must run first: it parses
 * the XML, rejects documents whose root is not svg, and sets up the default fonts, name cache and
 * node dictionary that the rendering methods read. RenderRoot sizes the drawing from the root's
 * width, height and viewBox, then hands each child to RenderNode, which walks the tree depth first
 * and brackets every drawn element between BeginElement and EndElement. ParsePathData splits a
 * path's data string into numbers and command letters, and hands each command with its collected
 * numbers to ApplyPathCommand, which adds the matching segments to a PdfPath.
 */
using System;
using System.Collections.Generic;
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
        /// Resets the per-document state before reading the XML, so a new load replaces the
        /// previous tree and marks the drawing as not yet rendered. The root check runs after every
        /// field is assigned, so when the ArgumentException is thrown the fields already hold the
        /// newly loaded tree.
        /// </summary>
        private void LoadDocument(Stream stream)
        {
            // Each style combination gets its own standard Helvetica face at 10 points as the
            // default font for that style.
            defaultRegularFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10f);
            defaultBoldFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10f);
            defaultItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaItalic, 10f);
            defaultBoldItalicFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBoldItalic, 10f);

            rendered = false;
            svgDocument = new XmlDocument();
            svgDocument.Load(stream);
            nameCache = new XmlNameCache();
            // Starts empty on every load, so no node entries carry over from a previously loaded
            // document.
            pushedStateNodes = new Dictionary<XmlNode, bool>();

            // The null test comes first so a document without a root fails with the same
            // ArgumentException instead of a null dereference.
            if (svgDocument.Root == null || svgDocument.Root.Name.LocalName != "svg")
            {
                throw new ArgumentException("<svg> root node is missing.");
            }
        }

        /// <summary>
        /// Sizes the drawing from the root's width, height and viewBox, writes the bounding box,
        /// and renders each child of the root either into this object's graphics or into a nested
        /// form XObject that maps viewBox units onto the output size. glyphIndex matters only when
        /// no positive size is found: a positive value still lets the children render, but without
        /// a BBox or page transform.
        /// </summary>
        private void RenderRoot(XmlNode node, int glyphIndex)
        {
            double minX = 0;
            double maxX = 0;
            double minY = 0;
            double maxY = 0;

            bool isPercentWidth = false;
            bool isPercentHeight = false;

            // isPercentWidth tells the code below that the returned number is a percentage of the
            // viewBox width rather than an absolute size.
            double width = SvgHelper.GetNumberAttribute(node, nameCache.GetName("width"), 0, out isPercentWidth);
            double height = 0;

            height = SvgHelper.GetNumberAttribute(node, nameCache.GetName("height"), 0, out isPercentHeight);

            string viewBox = "";

            node.Attributes.TryGetValue(nameCache.GetName("viewBox"), out viewBox);

            // A viewBox with fewer than four numbers is ignored, so all four bounds stay at 0. The
            // third and fourth values are the width and height; the origin is added to them, so
            // maxX - minX and maxY - minY are that width and height.
            if (viewBox != null)
            {
                // Splitting on spaces and commas with empty entries dropped makes "0, 0, 200, 100"
                // and "0 0 200 100" give the same four tokens. A token that fails to parse leaves
                // that bound at 0, because TryParse writes 0 on failure.
                string[] viewSplit = viewBox.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (viewSplit.Length >= 4)
                {
                    double.TryParse(viewSplit[0], NumberStyles.Float, CultureInfo.InvariantCulture, out minX);
                    double.TryParse(viewSplit[1], NumberStyles.Float, CultureInfo.InvariantCulture, out minY);
                    double.TryParse(viewSplit[2], NumberStyles.Float, CultureInfo.InvariantCulture, out maxX);
                    double.TryParse(viewSplit[3], NumberStyles.Float, CultureInfo.InvariantCulture, out maxY);
                    maxX += minX;
                    maxY += minY;
                }
            }

            // A missing or non-positive width falls back to the viewBox width; a percentage is
            // taken of the viewBox width. Example: a width read as 50 with the percent flag and
            // viewBox "10 0 200 100" gives minX = 10, maxX = 210, so width = 50 * 200 / 100 = 100.
            if (width <= 0)
            {
                width = maxX - minX;
            }
            else
                if (isPercentWidth)
            {
                width = (width * (maxX - minX) / 100);
            }

            // Same rules as the width, using the viewBox height; with neither a height nor a
            // viewBox, height stays 0.
            if (height <= 0)
            {
                height = maxY - minY;
            }
            else
                if (isPercentHeight)
            {
                height = (height * (maxY - minY) / 100);
            }

            // Nothing is drawn while either size is still 0 or negative, unless glyphIndex is
            // positive.
            if ((width > 0 && height > 0) || glyphIndex > 0)
            {
                // Only a positive size writes a BBox. The content stream is replaced with a fresh
                // block stream, so anything already written to it is dropped, and the page
                // transform for the 0, 0, width, height box is the first thing written into the
                // new stream.
                if (width > 0 && height > 0)
                {
                    PdfCosArray array = new PdfCosArray(new double[] { 0, 0, width, height });
                    contentStreamContainer[PdfNames.BBox] = array;
                    Graphics.CosContentStream.InternalStream = new PdfBlockStream();

                    ContentOperatorWriter.PageTransform(Graphics.CosContentStream.InternalStream, 0, 0, width, height, 0);
                }

                // Children draw into this object's graphics unless a viewBox redirects them below;
                // tempAddress is the viewport size they receive.
                PdfGraphics container = Graphics;

                PdfSize tempAddress = new PdfSize(width, height);

                // With a usable viewBox, content is drawn at viewBox units into a nested form of
                // the viewBox size, placed under one uniform scale so the aspect ratio is kept.
                // Example: width 100, height 100 and viewBox "0 0 200 100" give scale = min(100 /
                // 200, 100 / 100) = 0.5, so the 200 by 100 form is drawn at 100 by 50.
                if (maxX - minX > 0 && maxY - minY > 0)
                {
                    double scale = Math.Min(width / (maxX - minX), height / (maxY - minY));

                    // The scale has to be set before DrawFormXObject so the nested form is placed
                    // under it.
                    Graphics.ScaleTransform(scale, scale);

                    PdfFormXObject tempStreamContainer = new PdfFormXObject((maxX - minX), (maxY - minY));

                    Graphics.DrawFormXObject(tempStreamContainer, 0, 0, tempStreamContainer.Width, tempStreamContainer.Height);

                    container = tempStreamContainer.Graphics;
                    // Shifting by the negative origin puts viewBox point (minX, minY) at the
                    // nested form's 0,0; with a viewBox starting at 10,20, an element at 10,20
                    // lands in the corner.
                    container.TranslateTransform(-minX, -minY);

                    tempAddress = new PdfSize(tempStreamContainer.Width, tempStreamContainer.Height);
                }

                // Children are rendered in document order, each receiving the viewBox size when
                // one applies, otherwise the computed width and height.
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    RenderNode(container, node.ChildNodes[i], tempAddress);
                }
            }
        }

        /// <summary>
        /// Renders one node and then its subtree depth first. The viewport size DrawElement returns
        /// for a node is the one its children receive, so an element can change the size seen below
        /// it without affecting its siblings.
        /// </summary>
        private void RenderNode(PdfGraphics graphics, XmlNode node, PdfSize viewportSize)
        {
            if (node.Type == XmlNodeType.Text)
            {
                return;
            }

            // Returning here skips defs and clipPath together with all their descendants, since
            // the recursion below is never reached.
            if (node.Name.Value == "defs" || node.Name.Value == "clipPath")
            {
                return;
            }

            if (node.Name.Value == "use")
            {
                // A use element is replaced by the node its xlink:href points to, so that node and
                // its children render in place of the use element; a null result skips the node
                // entirely.
                node = SvgHelper.ResolveReference(node, nameCache.GetName("xlink:href"));
            }

            if (node != null)
            {
                // BeginElement and EndElement bracket the element and its whole subtree, so they
                // must stay paired and in this order around the recursion.
                BeginElement(graphics, node);

                viewportSize = DrawElement(graphics, node, viewportSize);

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    RenderNode(graphics, node.ChildNodes[i], viewportSize);
                }

                EndElement(graphics, node);
            }
        }

        /// <summary>
        /// Scans the path string one character at a time, building each number from its digits,
        /// sign, decimal point and exponent instead of calling double.Parse. Numbers gather in
        /// doubleStream until the next command letter, Z or the end of the string, when the
        /// previous command is applied to them and the buffer is reset. Spaces, commas, tabs and
        /// line breaks separate numbers; a minus sign or a second decimal point also ends one, so
        /// "10-5" gives 10 and -5 and "0.5.25" gives 0.5 and 0.25. Characters no branch handles,
        /// such as '+' or 'E', are ignored.
        /// </summary>
        private void ParsePathData(PdfPath path, string pathData)
        {
            char previousElement = '\0'; //dummy init

            // Starting capacity; the loop grows it by doubling.
            double[] doubleStream = new double[65536];

            int streamIndex = 0;

            bool isNumber = false;

            bool isScientificNumber = false;

            // A number is held as an integer of its digits (numberPart), a sign (multiply) and a
            // power of ten (divide), and only becomes a value when it ends: "-12.5" is held as
            // 125, -1 and 10, giving -12.5.
            double numberPart = 0;

            double scientificPart = 0;

            int multiply = 1;

            double divide = 1;

            bool pointFound = false;

            for (int i = 0; i < pathData.Length; i++)
            {
                // At most one value is stored per character, so growing the buffer before each
                // character keeps streamIndex in range.
                if (streamIndex >= doubleStream.Length)
                {
                    Array.Resize(ref doubleStream, doubleStream.Length * 2);
                }

                if (pathData[i] == 'M' || pathData[i] == 'm' || pathData[i] == 'L' || pathData[i] == 'l' ||
                    pathData[i] == 'H' || pathData[i] == 'h' || pathData[i] == 'V' || pathData[i] == 'v' ||
                    pathData[i] == 'C' || pathData[i] == 'c' || pathData[i] == 'S' || pathData[i] == 's' ||
                    pathData[i] == 'Q' || pathData[i] == 'q' || pathData[i] == 'T' || pathData[i] == 't' ||
                    pathData[i] == 'A' || pathData[i] == 'a')
                {
                    // For an exponent, the number just finished is the exponent, and the mantissa
                    // saved at 'e' is multiplied by 10 to that power.
                    if (isNumber)
                    {
                        numberPart = multiply * numberPart / divide;

                        if (isScientificNumber)
                        {
                            numberPart = scientificPart * Math.Pow(10, numberPart);
                        }

                        doubleStream[streamIndex] = numberPart;

                        streamIndex++;

                        numberPart = 0;

                        multiply = 1;

                        divide = 1;

                        pointFound = false;
                    }

                    isNumber = false;

                    isScientificNumber = false;

                    // The first command letter arrives with previousElement set to '\0'. That case
                    // is not in ApplyPathCommand's switch, so nothing is emitted for it.
                    ApplyPathCommand(path, previousElement, doubleStream, streamIndex);

                    // The new letter takes effect only when the next letter, Z or the end of the
                    // string arrives, because only then are its arguments complete.
                    previousElement = pathData[i];

                    streamIndex = 0;
                }

                // Z has no arguments: it flushes the pending number, applies the pending command,
                // closes the current subpath and clears the command, so values that follow without
                // a new letter reach ApplyPathCommand with '\0' and add nothing.
                if (pathData[i] == 'Z' || pathData[i] == 'z')
                {
                    if (isNumber)
                    {
                        numberPart = multiply * numberPart / divide;

                        if (isScientificNumber)
                        {
                            numberPart = scientificPart * Math.Pow(10, numberPart);
                        }

                        doubleStream[streamIndex] = numberPart;

                        streamIndex++;

                        numberPart = 0;

                        multiply = 1;

                        divide = 1;

                        pointFound = false;
                    }

                    isNumber = false;

                    isScientificNumber = false;

                    ApplyPathCommand(path, previousElement, doubleStream, streamIndex);

                    streamIndex = 0;

                    previousElement = '\0'; // dummy init

                    path.CloseSubpath();
                }

                if (pathData[i] == ' ' || pathData[i] == ',' ||
                    pathData[i] == '\t' || pathData[i] == '\n' || pathData[i] == '\r')
                {
                    //value ended

                    if (isNumber)
                    {
                        numberPart = multiply * numberPart / divide;

                        if (isScientificNumber)
                        {
                            numberPart = scientificPart * Math.Pow(10, numberPart);
                        }

                        doubleStream[streamIndex] = numberPart;

                        streamIndex++;

                        numberPart = 0;

                        multiply = 1;

                        divide = 1;

                        pointFound = false;
                    }

                    isNumber = false;

                    isScientificNumber = false;
                }

                if (pathData[i] >= '0' && pathData[i] <= '9')
                {
                    isNumber = true;

                    // Subtracting 48, the character code of '0', gives the digit's value; digits
                    // after a point also scale divide, so "2.75" ends as 275 / 100.
                    numberPart = numberPart * 10 + (pathData[i] - 48);

                    if (pointFound)
                    {
                        divide *= 10;
                    }
                }

                // Outside an exponent, a minus after digits stores that number and starts a
                // negative one. After 'e' isNumber is false, so the minus only sets the exponent's
                // sign: "1.5e-3" saves 1.5 at 'e', builds -3, and ends as 1.5 * 10^-3 = 0.0015.
                if (pathData[i] == '-')
                {
                    if (isNumber && !isScientificNumber)
                    {
                        doubleStream[streamIndex] = multiply * numberPart / divide;
                        streamIndex++;

                        numberPart = 0;

                        multiply = 1;

                        divide = 1;

                        pointFound = false;
                    }

                    isNumber = false;

                    multiply = -1;
                }

                // The digits so far become the mantissa, and numberPart starts over to collect the
                // exponent.
                if (pathData[i] == 'e')
                {
                    if (isNumber)
                    {
                        scientificPart = multiply * numberPart / divide;

                        numberPart = 0;

                        multiply = 1;

                        divide = 1;

                        pointFound = false;
                    }

                    isNumber = false;

                    isScientificNumber = true;
                }

                if (pathData[i] == '.')
                {
                    //point found
                    if (isNumber && !isScientificNumber && pointFound)
                    {
                        doubleStream[streamIndex] = multiply * numberPart / divide;
                        streamIndex++;

                        numberPart = 0;

                        multiply = 1;

                        divide = 1;
                    }

                    pointFound = true;

                    isNumber = false;
                }
            }

            // No letter follows the last values, so they are flushed and the last command applied
            // here.
            if (streamIndex >= doubleStream.Length)
            {
                Array.Resize(ref doubleStream, doubleStream.Length * 2);
            }

            if (isNumber)
            {
                numberPart = multiply * numberPart / divide;

                if (isScientificNumber)
                {
                    numberPart = scientificPart * Math.Pow(10, numberPart);
                }

                doubleStream[streamIndex] = numberPart;

                streamIndex++;

                numberPart = 0;

                multiply = 1;

                divide = 1;

                pointFound = false;
            }

            // A trailing command with no values is not applied.
            if (streamIndex > 0)
            {
                ApplyPathCommand(path, previousElement, doubleStream, streamIndex);
            }
        }

        /// <summary>
        /// Adds segments to path for one command letter, taking arguments in fixed-size groups
        /// (pairs for M, L and T, single values for H and V, four for S and Q, six for C, seven for
        /// A) and ignoring an incomplete trailing group. Lower-case letters other than a call the
        /// Relative variants of the path methods; a offsets its end point by the current point
        /// instead. Any other letter, including '\0', adds nothing.
        /// </summary>
        private void ApplyPathCommand(PdfPath path, char command, double[] arguments, int argumentCount)
        {
            switch (command)
            {
                case 'M':
                    // The step equals argumentCount, so this loop runs at most once: only the
                    // first pair starts a subpath, and it needs at least two values.
                    for (int i = 0; i < argumentCount - 1; i += argumentCount)
                    {
                        path.StartSubpath(arguments[i], arguments[i + 1]);
                    }

                    // Pairs after the first are drawn as lines, matching SVG's implicit line
                    // commands after a move.
                    for (int i = 2; i < argumentCount - 1; i += 2)
                    {
                        path.AddLineTo(arguments[i], arguments[i + 1]);
                    }

                    break;
                case 'm':
                    for (int i = 0; i < argumentCount - 1; i += argumentCount)
                    {
                        path.StartSubpathRelative(arguments[i], arguments[i + 1]);
                    }

                    for (int i = 2; i < argumentCount - 1; i += 2)
                    {
                        path.AddLineToRelative(arguments[i], arguments[i + 1]);
                    }

                    break;
                case 'L':
                    for (int i = 0; i < argumentCount - 1; i += 2)
                    {
                        path.AddLineTo(arguments[i], arguments[i + 1]);
                    }

                    break;
                case 'l':
                    for (int i = 0; i < argumentCount - 1; i += 2)
                    {
                        path.AddLineToRelative(arguments[i], arguments[i + 1]);
                    }

                    break;
                case 'H':
                    for (int i = 0; i < argumentCount; i++)
                    {
                        // Each value is a new X while the current Y is kept from path.LastPoint; V
                        // below does the same with X kept.
                        path.AddLineTo(arguments[i], path.LastPoint.Y);
                    }

                    break;
                case 'h':
                    for (int i = 0; i < argumentCount; i++)
                    {
                        path.AddLineToRelative(arguments[i], 0);
                    }

                    break;
                case 'V':
                    for (int i = 0; i < argumentCount; i++)
                    {
                        path.AddLineTo(path.LastPoint.X, arguments[i]);
                    }

                    break;
                case 'v':
                    for (int i = 0; i < argumentCount; i++)
                    {
                        path.AddLineToRelative(0, arguments[i]);
                    }

                    break;
                case 'C':
                    for (int i = 0; i < argumentCount - 5; i += 6)
                    {
                        path.AddBezierTo(arguments[i], arguments[i + 1], arguments[i + 2], arguments[i + 3], arguments[i + 4], arguments[i + 5]);
                    }

                    break;
                case 'c':
                    for (int i = 0; i < argumentCount - 5; i += 6)
                    {
                        path.AddBezierToRelative(arguments[i], arguments[i + 1], arguments[i + 2], arguments[i + 3], arguments[i + 4], arguments[i + 5]);
                    }

                    break;
                case 'S':
                    for (int i = 0; i < argumentCount - 3; i += 4)
                    {
                        path.AddReflectedBezierTo(arguments[i], arguments[i + 1], arguments[i + 2], arguments[i + 3]);
                    }

                    break;
                case 's':
                    for (int i = 0; i < argumentCount - 3; i += 4)
                    {
                        path.AddReflectedBezierToRelative(arguments[i], arguments[i + 1], arguments[i + 2], arguments[i + 3]);
                    }

                    break;
                case 'Q':
                    for (int i = 0; i < argumentCount - 3; i += 4)
                    {
                        path.AddQuadraticBezierTo(arguments[i], arguments[i + 1], arguments[i + 2], arguments[i + 3]);
                    }

                    break;
                case 'q':
                    for (int i = 0; i < argumentCount - 3; i += 4)
                    {
                        path.AddQuadraticBezierToRelative(arguments[i], arguments[i + 1], arguments[i + 2], arguments[i + 3]);
                    }

                    break;
                case 'T':
                    for (int i = 0; i < argumentCount - 1; i += 2)
                    {
                        path.AddQuadraticReflectedBezierTo(arguments[i], arguments[i + 1]);
                    }

                    break;
                case 't':
                    for (int i = 0; i < argumentCount - 1; i += 2)
                    {
                        path.AddQuadraticReflectedBezierToRelative(arguments[i], arguments[i + 1]);
                    }

                    break;
                case 'A':
                case 'a':

                    double[] parameters = null;
                    double[] convexPolygon = null;

                    PdfPoint endPoint = null;

                    // i is the number of complete seven-value groups, so a trailing partial group
                    // is skipped; j walks them, each holding two radii, a rotation, the large-arc
                    // and sweep flags, and an end point.
                    for (int i = argumentCount / 7, j = 0; j < i; j++)
                    {
                        double radiusX = arguments[7 * j];
                        double radiusY = arguments[7 * j + 1];
                        double xAxisRotation = arguments[7 * j + 2];
                        // Any non-zero number counts as a set flag.
                        bool largeArcFlag = arguments[7 * j + 3] != 0 ? true : false;
                        bool sweepFlag = arguments[7 * j + 4] != 0 ? true : false;
                        double endX = arguments[7 * j + 5];
                        double endY = arguments[7 * j + 6];

                        // With a zero radius on either axis there is no curve, so a straight line
                        // to the end values replaces the arc.
                        if (radiusX == 0 || radiusY == 0)
                        {
                            //Skip arc, just draw a line
                            path.AddLineTo(endX, endY);

                            continue;
                        }

                        endPoint = new PdfPoint(endX, endY);

                        // For 'a' the end point is made absolute by adding the current point,
                        // since the conversion below works on absolute points.
                        if (command == 'a')
                        {
                            endPoint.X = path.LastPoint.X + endPoint.X;
                            endPoint.Y = path.LastPoint.Y + endPoint.Y;
                        }

                        parameters = SvgHelper.ArcEndpointToCenter(path.LastPoint, endPoint, radiusX,
                            radiusY, xAxisRotation, largeArcFlag, sweepFlag);

                        // parameters[0] and [1] are doubled into the box width and height, and
                        // endX and endY are reused as the box's corner, parameters[2] -
                        // parameters[0] and parameters[3] - parameters[1]; the box therefore spans
                        // [2] ± [0] and [3] ± [1], with (parameters[2], parameters[3]) at its
                        // middle. Both angles are negated before ArcToBezier.
                        endX = parameters[2] - parameters[0];
                        endY = parameters[3] - parameters[1];

                        double width = parameters[0] * 2;
                        double height = parameters[1] * 2;
                        double startAngle = -parameters[4];
                        double sweepAngle = -parameters[5];

                        convexPolygon = ContentOperatorWriter.ArcToBezier(endX, endY, width, height, startAngle, sweepAngle);

                        // The points are rotated by xAxisRotation about (parameters[2],
                        // parameters[3]): moved so that point sits at the origin, rotated, then
                        // moved back. Without the two translations the arc would turn about the
                        // coordinate origin instead.
                        PdfMatrix matrix1 = new PdfMatrix();

                        matrix1.Translate(-parameters[2], -parameters[3]);

                        matrix1.TransformPoints(convexPolygon);

                        PdfMatrix matrix0 = new PdfMatrix();

                        matrix0.Rotate(xAxisRotation);

                        matrix0.TransformPoints(convexPolygon);

                        PdfMatrix matrix2 = new PdfMatrix();

                        matrix2.Translate(parameters[2], parameters[3]);

                        matrix2.TransformPoints(convexPolygon);

                        // Each eight values form one segment: a start point reached with a line,
                        // then the three points of a cubic Bézier.
                        for (int k = 0; k < convexPolygon.Length; k += 8)
                        {
                            path.AddLineTo(convexPolygon[k], convexPolygon[k + 1]);
                            path.AddBezierTo(convexPolygon[k + 2], convexPolygon[k + 3], convexPolygon[k + 4], convexPolygon[k + 5], convexPolygon[k + 6], convexPolygon[k + 7]);
                        }
                    }

                    break;
            }
        }
    }
}
