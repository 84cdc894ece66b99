/*
 * Handles the setup and teardown that wrap each SVG element, and the viewport mapping for nested
 * svg elements. EndElement dispatches on the element's local name. The svg and g teardowns always
 * restore a state, while every drawable element goes to EndDrawable, which restores only if
 * BeginDrawable recorded a push in pushedStateNodes. BeginSvg and BeginDrawable can both clip
 * through ApplyClipPath, which builds one path from a clip element's path and rect children and
 * uses ParsePathData for path data. ApplySvgViewport clips a nested svg to its width and height,
 * then maps its viewBox into that box using the alignment chosen from preserveAspectRatio.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
        /// Pops the graphics state that BeginSvg pushed for an svg element.
        /// </summary>
        private void EndSvg(PdfGraphics graphics, XmlNode node)
        {
            graphics.RestoreGraphicsState();
        }

        /// <summary>
        /// Pops the graphics state that EnableImage pushed for a g element.
        /// </summary>
        private void EndGroup(PdfGraphics graphics, XmlNode node)
        {
            // The restore is unconditional, so the setup for a g element must always save exactly
            // one state.
            graphics.RestoreGraphicsState();
        }

        /// <summary>
        /// Teardown step that runs after an element and its children are drawn. It has to mirror
        /// BatchBuildRegistry so that saves and restores stay paired.
        /// </summary>
        private void EndElement(PdfGraphics graphics, XmlNode node)
        {
            // Dispatch uses LocalName. Names not listed have no teardown, so their setup must
            // leave the graphics state stack unchanged.
            switch (node.Name.LocalName)
            {
                case "svg":
                    EndSvg(graphics, node);
                    break;

                case "g":
                    EndGroup(graphics, node);
                    break;

                case "rect":
                    EndRect(graphics, node);
                    break;

                case "circle":
                    EndCircle(graphics, node);
                    break;

                case "ellipse":
                    EndEllipse(graphics, node);
                    break;

                case "line":
                    EndLine(graphics, node);
                    break;

                // Both shapes share one teardown, and it ends in EndDrawable's conditional
                // restore.
                case "polygon":
                case "polyline":
                    EndPolyline(graphics, node);
                    break;

                case "path":
                    EndPath(graphics, node);
                    break;

                case "image":
                    EndImage(graphics, node);
                    break;

                case "text":
                    EndText(graphics, node);
                    break;
            }
        }

        /// <summary>
        /// Setup for a nested svg element. It always saves state, so EndSvg's restore is always
        /// balanced.
        /// </summary>
        private void BeginSvg(PdfGraphics graphics, XmlNode node)
        {
            // The save comes before the clip, so EndSvg's restore undoes the clip and any later
            // changes made to this state.
            graphics.SaveGraphicsState();

            // When no clip element is found, the only effect is the save above.
            XmlNode tmpNode = SvgHelper.ResolveClipPath(node, nameCache.GetName("clip-path"));

            if (tmpNode != null)
            {
                ApplyClipPath(graphics, node, tmpNode);
            }
        }

        /// <summary>
        /// Clips a nested svg element to its width and height, and maps its viewBox to that area
        /// according to preserveAspectRatio. It returns the size that children use for percentages.
        /// </summary>
        private PdfSize ApplySvgViewport(PdfGraphics graphics, XmlNode node)
        {
            // A missing width or height becomes 0, which gives a zero-size clip rectangle below.
            double width = SvgHelper.GetNumberAttribute(node, nameCache.GetName("width"), 0);
            double height = SvgHelper.GetNumberAttribute(node, nameCache.GetName("height"), 0);

            PdfPath clipPath = new PdfPath();

            // The clip is set before any viewBox transform, so it bounds the element's box in the
            // outer units.
            clipPath.AddRectangle(0, 0, width, height);

            graphics.SetClip(clipPath);

            string viewBox = "";

            node.Attributes.TryGetValue(nameCache.GetName("viewBox"), out viewBox);

            // A null viewBox skips all mapping, so only the clip applies.
            if (viewBox != null)
            {
                string[] viewSplit = viewBox.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

                // With fewer than four numbers there is no mapping, but the size is still returned
                // so children resolve percentages against the box.
                if (viewSplit.Length < 4)
                {
                    return new PdfSize(width, height);
                }

                double minX = 0;

                double.TryParse(viewSplit[0], NumberStyles.Float, CultureInfo.InvariantCulture, out minX);

                double minY = 0;

                double.TryParse(viewSplit[1], NumberStyles.Float, CultureInfo.InvariantCulture, out minY);

                double maxX = 0;

                double.TryParse(viewSplit[2], NumberStyles.Float, CultureInfo.InvariantCulture, out maxX);

                double maxY = 0;

                double.TryParse(viewSplit[3], NumberStyles.Float, CultureInfo.InvariantCulture, out maxY);

                // The third and fourth values are used directly as the viewBox width and height. A
                // zero or negative size skips the mapping and leaves only the clip.
                if (maxX > 0 && maxY > 0)
                {
                    double svgWidth = maxX;
                    double svgHeight = maxY;

                    // This stays true unless a usable align value is found, and it then selects
                    // the non-uniform stretch below.
                    bool scale = true;

                    string aspectRatio = "";

                    node.Attributes.TryGetValue(nameCache.GetName("preserveAspectRatio"), out aspectRatio);

                    if (aspectRatio != null)
                    {
                        // Handles one, two, or three space-separated tokens. With three, the first
                        // token is skipped. With two, a leading "defer" is dropped. An empty or
                        // "none" align falls back to non-uniform scaling.
                        string[] attributeParams = aspectRatio.Split(new char[] { ' ' });

                        string align = "none";
                        // These are the defaults when tokens are missing, so a lone align token
                        // keeps "meet".
                        string meetOrSlice = "meet";

                        if (attributeParams.Length >= 3)
                        {
                            align = attributeParams[1].Trim();
                            meetOrSlice = attributeParams[2].Trim();
                        }
                        else
                            if (attributeParams.Length == 2)
                        {
                            // For example, "defer xMidYMid" keeps "meet", while "xMidYMid slice"
                            // sets both values.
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
                                scale = false;

                                // The two ratios compare the box shape with the viewBox shape. For
                                // example, a 200x100 box with a 100x100 viewBox gives
                                // containerRatio 2 and svgRatio 1, so the else branch below
                                // handles it.
                                double containerRatio = width / height;

                                double svgRatio = svgWidth / svgHeight;

                                // These are per-axis factors. "meet" takes the smaller so the
                                // whole viewBox fits, and "slice" takes the larger so the box is
                                // covered.
                                double scaleX = width / svgWidth;
                                double scaleY = height / svgHeight;

                                // The viewBox is wider than the box. For "meet", the scale is set
                                // by the width, so only the vertical offset depends on alignment.
                                // For "slice", the scale is set by the height, so only the
                                // horizontal offset depends on alignment.
                                if (svgRatio > containerRatio)
                                {
                                    // Any value other than exactly "meet" is treated as slice.
                                    if (meetOrSlice == "meet")
                                    {
                                        // For example, a 100x100 box with a 200x100 viewBox gives
                                        // scaleX 0.5 and scaleY 1. So minScale is 0.5, and the
                                        // content is 50 units tall inside a 100-unit box.
                                        double minScale = Math.Min(scaleX, scaleY);

                                        switch (align)
                                        {
                                            // Top alignment needs no offset. The x part of the
                                            // name has no effect here, because the scaled width
                                            // equals the box width.
                                            case "xMinYMin":

                                                break;

                                            case "xMinYMid":
                                                // Centers the leftover height. For example, with
                                                // height 100, a scale of 1 and a viewBox height of
                                                // 50, the offset is (100 - 50) / 2 = 25.
                                                graphics.TranslateTransform(0, (height - minScale * svgHeight) / 2);
                                                break;

                                            case "xMinYMax":
                                                // This moves the content to the bottom. In the
                                                // example above the offset is 100 - 0.5 * 100 = 50.
                                                graphics.TranslateTransform(0, height - minScale * svgHeight);
                                                break;

                                            case "xMidYMin":

                                                break;

                                            case "xMidYMid":
                                                graphics.TranslateTransform(0, (height - minScale * svgHeight) / 2);
                                                break;

                                            case "xMidYMax":
                                                graphics.TranslateTransform(0, height - minScale * svgHeight);
                                                break;

                                            case "xMaxYMin":

                                                break;

                                            case "xMaxYMid":
                                                graphics.TranslateTransform(0, (height - minScale * svgHeight) / 2);
                                                break;

                                            case "xMaxYMax":
                                                graphics.TranslateTransform(0, height - minScale * svgHeight);
                                                break;
                                        }

                                        // The translation is applied before the scale, so offsets
                                        // are measured in the outer units.
                                        graphics.ScaleTransform(minScale, minScale);
                                    }
                                    else
                                    {
                                        // Here maxScale is scaleY, so the scaled height equals the
                                        // box height and only the x offset varies. For example, a
                                        // 100x100 box with a 200x100 viewBox gives maxScale 1, a
                                        // 200-unit width and an xMid offset of (100 - 200) / 2 =
                                        // -50.
                                        double maxScale = Math.Max(scaleX, scaleY);

                                        switch (align)
                                        {
                                            // Left alignment needs no offset, whatever the y part
                                            // of the name says.
                                            case "xMinYMin":

                                                break;

                                            case "xMinYMid":

                                                break;

                                            case "xMinYMax":

                                                break;

                                            case "xMidYMin":
                                                graphics.TranslateTransform((width - maxScale * svgWidth) / 2, 0);
                                                break;

                                            case "xMidYMid":
                                                graphics.TranslateTransform((width - maxScale * svgWidth) / 2, 0);
                                                break;

                                            case "xMidYMax":
                                                graphics.TranslateTransform((width - maxScale * svgWidth) / 2, 0);
                                                break;

                                            case "xMaxYMin":
                                                // Right alignment shifts by the full overflow, which
                                                // is -100 in the example above.
                                                graphics.TranslateTransform(width - maxScale * svgWidth, 0);
                                                break;

                                            case "xMaxYMid":
                                                graphics.TranslateTransform(width - maxScale * svgWidth, 0);
                                                break;

                                            case "xMaxYMax":
                                                graphics.TranslateTransform(width - maxScale * svgWidth, 0);
                                                break;
                                        }

                                        graphics.ScaleTransform(maxScale, maxScale);
                                    }
                                }
                                else
                                {
                                    // The viewBox is relatively narrower than the box, so "meet"
                                    // is limited by the height and the free space is horizontal.
                                    if (meetOrSlice == "meet")
                                    {
                                        // Here minScale is scaleY. For example, a 200x100 box with
                                        // a 100x100 viewBox gives minScale 1, a 100-unit width and
                                        // an xMid offset of (200 - 100) / 2 = 50.
                                        double minScale = Math.Min(scaleX, scaleY);

                                        switch (align)
                                        {
                                            // The y part of the name has no effect in this branch,
                                            // because the scaled height fills the box.
                                            case "xMinYMin":
                                            case "xMinYMid":
                                            case "xMinYMax":

                                                break;

                                            case "xMidYMin":
                                            case "xMidYMid":
                                            case "xMidYMax":
                                                graphics.TranslateTransform((width - minScale * svgWidth) / 2, 0);
                                                break;

                                            case "xMaxYMin":
                                            case "xMaxYMid":
                                            case "xMaxYMax":
                                                graphics.TranslateTransform(width - minScale * svgWidth, 0);
                                                break;
                                        }

                                        graphics.ScaleTransform(minScale, minScale);
                                    }
                                    else
                                    {
                                        // Slice is limited by the width here, so the scaled height
                                        // overflows and only the y offset varies. With a 200x100
                                        // box and a 100x100 viewBox, maxScale is 2 and YMid shifts
                                        // by (100 - 200) / 2 = -50.
                                        double maxScale = Math.Max(scaleX, scaleY);

                                        switch (align)
                                        {
                                            // Top alignment needs no offset. The x part has no
                                            // effect because the scaled width fills the box.
                                            case "xMinYMin":
                                            case "xMidYMin":
                                            case "xMaxYMin":

                                                break;

                                            case "xMinYMid":
                                            case "xMidYMid":
                                            case "xMaxYMid":
                                                graphics.TranslateTransform(0, (height - maxScale * svgHeight) / 2);
                                                break;

                                            case "xMinYMax":
                                            case "xMidYMax":
                                            case "xMaxYMax":
                                                graphics.TranslateTransform(0, height - maxScale * svgHeight);
                                                break;
                                        }

                                        graphics.ScaleTransform(maxScale, maxScale);
                                    }
                                }
                            }
                        }
                    }

                    // Non-uniform stretch that fills both dimensions. It is used when
                    // preserveAspectRatio is absent, "none", or empty.
                    if (scale)
                    {
                        // For example, a 200x100 box with a 100x100 viewBox scales x by 2 and y by
                        // 1.
                        graphics.ScaleTransform(width / svgWidth, height / svgHeight);
                    }

                    // This runs after every scale, so it is measured in viewBox units. With a
                    // viewBox starting at 10 10, content at (10, 10) lands at the box corner.
                    graphics.TranslateTransform(-minX, -minY);
                }
            }

            // Children resolve percentages against the outer width and height, not against the
            // viewBox size.
            return new PdfSize(width, height);
        }

        /// <summary>
        /// Each element-specific teardown delegates to EndDrawable, so all drawable types share the
        /// same conditional restore.
        /// </summary>
        private void EndRect(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        private void EndCircle(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        private void EndEllipse(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        private void EndLine(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        private void EndPolyline(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        private void EndPath(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        private void EndImage(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        private void EndText(PdfGraphics graphics, XmlNode node)
        {
            EndDrawable(graphics, node);
        }

        /// <summary>
        /// Setup shared by the drawable elements. A graphics state is pushed only when a transform,
        /// a clip, or a non-1 opacity is present. The push is recorded so that EndDrawable pops
        /// only in that case.
        /// </summary>
        private void BeginDrawable(PdfGraphics graphics, XmlNode node)
        {
            // All four lookups run before any state change, so the single decision to save covers
            // every change made below.
            PdfMatrix matrix = SvgHelper.GetTransform(node, nameCache.GetName("transform"));

            XmlNode tmpNode = SvgHelper.ResolveClipPath(node, nameCache.GetName("clip-path"));

            // Only a value other than exactly 1 counts, both for the save and for the transparency
            // state below.
            double strokeOpacity = SvgHelper.GetOpacity(node, nameCache.GetName("stroke-opacity"));

            double fillOpacity = SvgHelper.GetOpacity(node, nameCache.GetName("fill-opacity"));

            // The save must come before the opacity, transform and clip steps, so that
            // EndDrawable's restore undoes all of them.
            if (matrix != null || tmpNode != null || strokeOpacity != 1 || fillOpacity != 1)
            {
                graphics.SaveGraphicsState();

                // The indexer is used rather than Add, so a node recorded again overwrites its
                // entry instead of throwing.
                pushedStateNodes[node] = true;
            }

            if (strokeOpacity != 1 || fillOpacity != 1)
            {
                // Only the alphas that differ from 1 are set on this state object. For example, an
                // element with only fill-opacity leaves StrokeAlpha unset here.
                PdfExtendedGraphicState transparencyState = new PdfExtendedGraphicState();

                if (strokeOpacity != 1)
                {
                    transparencyState.StrokeAlpha = strokeOpacity;
                }

                if (fillOpacity != 1)
                {
                    transparencyState.FillAlpha = fillOpacity;
                }

                graphics.SetExtendedGraphicState(transparencyState);
            }

            if (matrix != null)
            {
                // The element's matrix is combined with the current transform, so it nests inside
                // any parent transform.
                graphics.MultiplyTransform(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.TX, matrix.TY);
            }

            if (tmpNode != null)
            {
                // The clip is applied after the transform, so the clip geometry is read in the
                // element's own coordinates.
                ApplyClipPath(graphics, node, tmpNode);
            }
        }

        /// <summary>
        /// Teardown shared by the drawable elements. It restores state only for nodes that
        /// BeginDrawable recorded, and removes the entry so a reused node is not restored twice.
        /// </summary>
        private void EndDrawable(PdfGraphics graphics, XmlNode node)
        {
            // Elements with no transform, clip or opacity were never recorded, so nothing is
            // popped for them.
            if (pushedStateNodes.ContainsKey(node))
            {
                graphics.RestoreGraphicsState();

                pushedStateNodes.Remove(node);
            }
        }

        /// <summary>
        /// Builds a single clip path from the clip element's path and rect children and intersects
        /// it with the current clip. Children of other types are ignored.
        /// </summary>
        private void ApplyClipPath(PdfGraphics graphics, XmlNode clippedNode, XmlNode clipNode)
        {
            XmlNode node = null;

            // All child shapes are added to this one path, so they clip together as a single
            // region under the fill rule chosen below.
            PdfPath path = new PdfPath();

            for (int i = 0; i < clipNode.ChildNodes.Count; i++)
            {
                node = clipNode.ChildNodes[i];

                if (node.Name.Value == "path")
                {
                    string d = null;

                    node.Attributes.TryGetValue(nameCache.GetName("d"), out d);

                    if (d != null)
                    {
                        // Path data goes through the same parser used for drawn paths and is
                        // appended to the shared path.
                        ParsePathData(path, d);
                    }
                }

                if (node.Name.Value == "rect")
                {
                    double x = SvgHelper.GetNumberAttribute(node, nameCache.GetName("x"), 0);

                    double y = SvgHelper.GetNumberAttribute(node, nameCache.GetName("y"), 0);

                    double width = SvgHelper.GetNumberAttribute(node, nameCache.GetName("width"), 0);
                    double height = SvgHelper.GetNumberAttribute(node, nameCache.GetName("height"), 0);

                    double rx = SvgHelper.GetNumberAttribute(node, nameCache.GetName("rx"), 0);
                    double ry = SvgHelper.GetNumberAttribute(node, nameCache.GetName("ry"), 0);

                    // A rect with zero or negative width or height adds nothing to the clip.
                    if (width > 0 && height > 0)
                    {
                        if (rx > 0 || ry > 0)
                        {
                            // Either radius defaults to the other one. Each radius is capped at
                            // half the side it rounds, and the library call receives diameters.
                            if (rx <= 0)
                            {
                                rx = ry;
                            }

                            if (ry <= 0)
                            {
                                ry = rx;
                            }

                            // For example, width 40, height 100, rx 30 and no ry first give ry 30,
                            // then rx is capped to 20, so diameters 40 and 60 are passed.
                            if (rx > width / 2)
                            {
                                rx = width / 2;
                            }

                            if (ry > height / 2)
                            {
                                ry = height / 2;
                            }

                            path.AddRoundRectangle(x, y, width, height, rx * 2, ry * 2);
                        }
                        else
                        {
                            path.AddRectangle(x, y, width, height);
                        }
                    }
                }
            }

            string clipRule = null;

            clipNode.Attributes.TryGetValue(nameCache.GetName("clip-rule"), out clipRule);

            // clip-rule on the clip element takes priority. Otherwise it is taken from the clipped
            // element, and anything other than "evenodd" uses nonzero winding.
            if (clipRule == null)
            {
                clipRule = SvgHelper.GetPresentationValue(clippedNode, nameCache.GetName("clip-rule"));
            }

            graphics.SetClip(path, (clipRule == "evenodd") ? PdfFillMode.EvenOdd : PdfFillMode.Winding);
        }
    }
}
