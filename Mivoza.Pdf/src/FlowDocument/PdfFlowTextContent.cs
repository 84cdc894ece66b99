/*
 * Wraps a formatted text block as flow document content, measuring, splitting and drawing it
 * inside outer and inner margins and tagging its paragraphs. LayoutContent fills three rectangles:
 * the whole slot, the area inside the outer margins, and the text area inside both margins. It
 * returns 1 when all text fits, 0 when some lines fit and -1 when none do. That outcome is stored
 * in a field that DrawContent reads, so a layout must come before each draw. A counter of layouts
 * since the last reset applies the top margins only on the first placement; later placements start
 * at the given y.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents flow document content which can be added to the flow document.
    /// </summary>
    public class PdfFlowTextContent : PdfFlowContent
    {
        /// <summary>
        /// The placeholder to store formatted content to print.
        /// </summary>
        protected PdfFormattedContent formattedContent;

        /// <summary>
        /// Outcome of the last LayoutContent call, read by DrawContent to choose what to draw.
        /// </summary>
        private int result;
        /// <summary>
        /// Number of LayoutContent calls since the last reset; 1 means the content is being placed
        /// for the first time and gets its top margins.
        /// </summary>
        private int layoutPlan;

        /// <summary>
        /// Initializes a new instance of the FlowContent class.
        /// </summary>
        /// <param name="formattedContent">The <see cref="PdfFormattedContent"/> content instance will be drawn.</param>
        public PdfFlowTextContent(PdfFormattedContent formattedContent)
        {
            if (formattedContent == null)
            {
                throw new ArgumentNullException("formattedContent");
            }
            this.formattedContent = formattedContent;

            // Wrap state from earlier use is cleared unless KeepWordWrapState is set, so
            // LayoutContent wraps the text anew.
            if (!formattedContent.KeepWordWrapState)
            {
                formattedContent.ClearWordWrapState();
            }
            layoutPlan = 0;
        }

        internal PdfFormattedContent FormattedContent
        {
            get
            {
                return formattedContent;
            }
        }

        /// <summary>
        /// Returns the total content height.
        /// </summary>
        /// <param name="width">The width of content.</param>
        /// <returns>The total content height.</returns>
        public override double GetContentHeight(double width)
        {
            // Cached per width. The layout uses an effectively unlimited height so that all text
            // fits, then resets the counter so the next real layout is again a first placement; it
            // also overwrites result. Example: outer margins of 5 at top and bottom, inner margins
            // of 2 and text 100 high give 100 + 2 + 2 + 5 + 5 = 114.
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;
                double parentContainer = 0;
                PdfVisualRectangle[] bounds = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
                ResetLayout();
                LayoutContent(0, 0, width, 999999999, bounds, ref parentContainer);
                layoutPlan = 0;
                contentHeight = bounds[2].Height;
            }

            return contentHeight;
        }

        internal override PdfFlowContent[] SplitContent(double width, double height)
        {
            PdfFlowContent[] res = new PdfFlowContent[2];

            double parentContainer = 0;
            PdfVisualRectangle[] bounds = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
            ResetLayout();
            // The layout starts from a reset counter, so the first part is measured with its top
            // margins.
            int validationResult = LayoutContent(0, 0, width, height, bounds, ref parentContainer);
            layoutPlan = 0;

            if (validationResult == 1)
            {
                res[0] = this;
                res[1] = null;
            }
            else if (validationResult == 0)
            {
                // A new instance is split, so this object's formattedContent is not cut.
                // SplitByBox returns the lines that fit and leaves the rest in the instance it was
                // called on. The returned piece therefore goes first, and firstPart, despite its
                // name, is the remainder.
                PdfFormattedContent firstPart = new PdfFormattedContent(formattedContent);
                PdfFormattedContent secondPart = firstPart.SplitByBox(bounds[0].Width, bounds[0].Height, true);
                if (secondPart != null)
                {
                    // When the fitting piece ends on a paragraph's last line, that paragraph's
                    // spacing after is set to zero.
                    if (secondPart.Lines[secondPart.Lines.Count - 1].IsLastLine)
                    {
                        secondPart.Lines[secondPart.Lines.Count - 1].Paragraph.SpacingAfter = 0;
                    }

                    res[0] = new PdfFlowTextContent(secondPart);
                    res[0].StructureElement = structureElement;

                    res[1] = new PdfFlowTextContent(firstPart);
                    res[1].StructureElement = structureElement;
                }
                else
                {
                    // Nothing was split off, so all content moves to the next page, as it does
                    // when layout returns -1.
                    res[0] = null;
                    res[1] = this;
                }
            }
            else
            {
                res[0] = null;
                res[1] = this;
            }

            return res;
        }

        internal override void ResetLayout()
        {
            layoutPlan = 0;
        }

        internal override int LayoutContent(double x, double y, double width, double height, PdfVisualRectangle[] bounds, ref double contentHeight)
        {
            layoutPlan++;
            contentHeight = 0;
            bounds[2].Left = x;
            bounds[2].Top = y;
            bounds[2].Width = width;
            bounds[2].Height = height;

            // bounds[2] is the whole slot, bounds[1] the area inside the outer margins where the
            // background goes, and bounds[0] the text area inside both margins; the widths are
            // narrowed below once the margins are applied.
            bounds[1].Left = x + OuterMargins.Left;
            bounds[1].Top = y + OuterMargins.Top;
            bounds[1].Width = width;
            bounds[1].Height = height;

            bounds[0].Left = x + OuterMargins.Left + InnerMargins.Left;
            bounds[0].Top = y + OuterMargins.Top + InnerMargins.Top;
            bounds[0].Width = width;
            bounds[0].Height = height;

            double contentWidth = width - OuterMargins.Left - OuterMargins.Right;
            bounds[1].Width = contentWidth;

            double tmpHeight = height;

            // The text is wrapped to the width inside both margins before its height is read.
            formattedContent.Wrap(contentWidth - InnerMargins.Left - InnerMargins.Right);

            bounds[0].Width = contentWidth - InnerMargins.Left - InnerMargins.Right;

            double tmpHeight2 = tmpHeight;

            double innerTop = 0;
            double outerTop = 0;

            // Only the first placement takes the top margins out of the available height. If
            // either margin leaves nothing, -1 is returned and the counter is reset. Example:
            // height 100, outer top 10 and inner top 5 leave 90 for bounds[1] and 85 for the text.
            if (layoutPlan == 1)
            {
                tmpHeight = height - OuterMargins.Top;
                if (tmpHeight <= 0)
                {
                    layoutPlan = 0;
                    return -1;
                }
                outerTop = OuterMargins.Top;
                bounds[1].Height = tmpHeight;

                tmpHeight2 = tmpHeight - InnerMargins.Top;
                if (tmpHeight2 <= 0)
                {
                    layoutPlan = 0;
                    return -1;
                }
                bounds[0].Height = tmpHeight2;

                innerTop = InnerMargins.Top;
                contentHeight = OuterMargins.Top;
            }

            double formattedContentHeight = formattedContent.Height;

            // The 0.001 tolerance lets text that matches the space up to rounding count as
            // fitting.
            if (formattedContentHeight <= tmpHeight2 || Math.Abs(formattedContentHeight - tmpHeight2) < 0.001)
            {
                result = 1;
                bounds[0].Height = formattedContentHeight;

                // A fully fitting block gets its bottom margins, capped at the available height.
                bounds[1].Height = formattedContentHeight + innerTop + InnerMargins.Bottom;

                if (bounds[1].Height > tmpHeight)
                    bounds[1].Height = tmpHeight;

                bounds[2].Height = bounds[1].Height + outerTop + OuterMargins.Bottom;

                if (bounds[2].Height > height)
                    bounds[2].Height = height;

                contentHeight += OuterMargins.Bottom;
            }
            else
            {
                double formattedContentFitHeight = 0;
                // On a partial fit the text area takes the height of the lines that fit, and
                // bounds[1] extends to the bottom of the space with no bottom margin; zero fitting
                // lines means nothing fits.
                if (formattedContent.GetNumberOfLinesFittingIntoBox(tmpHeight2, out formattedContentFitHeight) > 0)
                {
                    bounds[0].Height = formattedContentFitHeight;
                    bounds[1].Height = tmpHeight2 + innerTop;
                    result = 0;
                }
                else
                {
                    result = -1;
                    layoutPlan = 0;
                }
            }

            // On later placements the content continues at the top of the new space without top
            // margins.
            if (layoutPlan > 1)
            {
                bounds[0].Top = y;
                bounds[1].Top = y;
                bounds[2].Top = y;
            }
            // The ref height adds up the outer top margin on a first placement, the height of
            // bounds[1] and, on a full fit, the outer bottom margin.
            contentHeight += bounds[1].Height;
            return result;
        }

        internal override void DrawContent(PdfGraphics g, double x, double y, double width, double height, PdfVisualRectangle[] bounds)
        {
            // g must be page graphics whose container is a page. The before and after hooks run
            // even when nothing is drawn.
            OnBeforeContentDraw((g as PdfPageGraphics).GraphicsContainer as PdfPage, bounds);

            PdfFormattedContent content = null;

            if (result == 1)
            {
                content = formattedContent;
            }
            else if (result == 0)
            {
                // On a partial fit the fitting lines are cut off formattedContent itself, so the
                // rest stays in this object for the next page.
                content = formattedContent.SplitByBox(bounds[0].Width, bounds[0].Height, true);
            }

            if (content != null)
            {
                if (Background != null)
                {
                    // The background is marked as an artifact, which keeps it out of the tagged
                    // structure.
                    g.BeginArtifactMarkedContent();
                    g.DrawRectangle(Background, bounds[1].Left, bounds[1].Top, bounds[1].Width, bounds[1].Height);
                    g.EndMarkedContent();
                }
                g.DrawFormattedContent(content, bounds[0].Left, bounds[0].Top);
            }

            OnAfterContentDraw((g as PdfPageGraphics).GraphicsContainer as PdfPage, bounds);
        }

        internal override void AttachStructureElements(PdfStructureElement container)
        {
            // A Div for this content holds one element per paragraph. Paragraphs without an
            // element get a P with no marked-content sequence of its own, and their blocks become
            // Span, or Link when they have an action. Paragraphs that already have an element are
            // appended as they are.
            if (structureElement == null)
            {
                structureElement = new PdfStructureElement("Div");
            }

            container.AppendChild(structureElement);

            for (int i = 0; i < formattedContent.Paragraphs.Count; i++)
            {
                if (formattedContent.Paragraphs[i].StructureElement == null)
                {
                    PdfStructureElement paragraphElement = new PdfStructureElement("P");
                    paragraphElement.GenerateMarkedContentSequence = false;
                    formattedContent.Paragraphs[i].StructureElement = paragraphElement;
                    PdfFormattedBlockCollection blocks = formattedContent.Paragraphs[i].Blocks;
                    for (int j = 0; j < blocks.Count; j++)
                    {
                        if (blocks[j].StructureElement == null)
                        {
                            if (blocks[j].Action == null)
                            {
                                blocks[j].StructureElement = new PdfStructureElement("Span");
                            }
                            else
                            {
                                blocks[j].StructureElement = new PdfStructureElement("Link");
                            }
                        }

                        paragraphElement.AppendChild(blocks[j].StructureElement);
                    }
                    structureElement.AppendChild(paragraphElement);
                }
                else
                {
                    structureElement.AppendChild(formattedContent.Paragraphs[i].StructureElement);
                }
            }
        }

        /// <summary>
        /// Returns the string that represents the current text content.
        /// </summary>
        /// <returns>A string that represents the current text content.</returns>
        public override string ToString()
        {
            return formattedContent.ToString();
        }
    }
}
