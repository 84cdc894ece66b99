using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the class that implements XObject graphic flow content.
    /// </summary>
    public class PdfFlowFormXObjectContent : PdfFlowContent
    {
        #region --== Private Members ==--

        private PdfFormXObject m_formXObject;
        private int m_currentPage;
        private int m_layoutPassCount;
        private bool m_sizeIsRelativeToAvailableSpace;
        private double m_formXObjectWidth;
        private double m_formXObjectHeight;
        private PdfGraphicAlign m_horizontalAlign;
        private PdfGraphicAlign m_verticalAlign;

        #endregion

        #region --== Constructors ==--

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowFormXObjectContent"/> class.
        /// </summary>
        /// <param name="formXObject">A <see cref="PdfFormXObject"/> that represents form XObject.</param>
        public PdfFlowFormXObjectContent(PdfFormXObject formXObject)
            : this(formXObject, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowFormXObjectContent"/> class.
        /// </summary>
        /// <param name="formXObject">A <see cref="PdfFormXObject"/> that represents form XObject.</param>
        /// <param name="width">Width of the form <see cref="PdfFormXObject"/>.</param>
        /// <param name="height">Height of the form <see cref="PdfFormXObject"/>.</param>
        public PdfFlowFormXObjectContent(PdfFormXObject formXObject, double width, double height)
        {
            // Only a null form is rejected here. The width and height passed to the constructor
            // skip the non-negative check that the property setters perform.
            if (formXObject == null)
                throw new ArgumentNullException("formXObject");

            m_formXObject = formXObject;
            // A width and height of zero mean "use the form's natural size". A single zero means
            // "derive that side from the aspect ratio".
            m_formXObjectWidth = width;
            m_formXObjectHeight = height;

            m_layoutPassCount = 0;
            m_sizeIsRelativeToAvailableSpace = false;
            m_horizontalAlign = PdfGraphicAlign.Near;
            m_verticalAlign = PdfGraphicAlign.Near;
        }

        #endregion

        #region --== Public Members ==--

        /// <summary>
        /// Indicates if size of the form XObject should be relative to the parent container space.
        /// Default is <b>false</b>.
        /// </summary>
        public bool SizeIsRelativeToAvailableSpace
        {
            get
            {
                return m_sizeIsRelativeToAvailableSpace;
            }
            set
            {
                m_sizeIsRelativeToAvailableSpace = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the form XObject in points.
        /// </summary>
        public double FormXObjectWidth
        {
            get
            {
                return m_formXObjectWidth;
            }
            set
            {
                // Zero is allowed and has a special meaning in layout: it means the natural size
                // or an aspect-derived side.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("FormXObjectWidth");

                m_formXObjectWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the form XObject in points.
        /// </summary>
        public double FormXObjectHeight
        {
            get
            {
                return m_formXObjectHeight;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("FormXObjectHeight");

                m_formXObjectHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment option of the form XObject content relative to the available space.
        /// Default is <see cref="PdfGraphicAlign.Near"/>.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get
            {
                return m_horizontalAlign;
            }
            set
            {
                m_horizontalAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment option of the form XObject content relative to the available space.
        /// Default is <see cref="PdfGraphicAlign.Near"/>.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get
            {
                return m_verticalAlign;
            }
            set
            {
                m_verticalAlign = value;
            }
        }
        #endregion

        #region --== Overridden Base Members ==--

        /// <summary>
        /// When overridden in a derived class, gets content height. If presented content has height that depends on the width, for example text, pass actual width that is available to draw content on page.
        /// </summary>
        /// <param name="width">A <see langword="double"/> value that is actual width that is available to draw content on page.</param>
        /// <returns>A <see langword="double"/> value that is the height of the content.</returns>
        /// <remarks>
        /// This method will recalculate the content height each time a new width is passed to this function. 
        /// If content recalculation needed when width is unchanged, then call overloaded <see cref="PdfFlowContent.GetContentHeight(double, bool)"/> member.
        /// </remarks>
        public override double GetContentHeight(double width)
        {
            // The height is cached per width. GetContentHeight(width, true) clears the cached
            // width to force a new measurement.
            if (widthForContentHeight != width)
            {
                // The width is stored before measuring, so a repeated call with the same width
                // returns the cached height.
                widthForContentHeight = width;

                double totalHeight = 0;
                PdfVisualRectangle[] measurementRectangles = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
                // Measured as a later pass, which never reports overflow, so the sizes are set.
                m_layoutPassCount = 1;
                // calculate layout
                LayoutContent(0, 0, width, 999999999, measurementRectangles, ref totalHeight);
                // The pass counter is reset after measuring, so the next layout pass is again
                // treated as the first and can report overflow.
                m_layoutPassCount = 0;
                // set height
                contentHeight = measurementRectangles[2].Height;
            }

            return contentHeight;
        }

        /// <summary>
        /// When overridden in a derived class, compile content parts that should be shown on current page. 
        /// Split content parts to a new page if they exceed available space.
        /// </summary>
        /// <param name="containerWidth">A <see langword="double"/> value that is the width of the parent container.</param>
        /// <param name="containerHeight">A <see langword="double"/> value that is the height of the parent container.</param>
        /// <returns>
        /// On return contains the array of the two <see cref="PdfFlowContent"/> objects.
        /// Element with index 0 may contain objects that should be drawn on current page.
        /// Element with index 1 may contain objects that should be drawn on new page.
        /// </returns>
        internal override PdfFlowContent[] SplitContent(double containerWidth, double containerHeight)
        {
            PdfFlowContent[] results = new PdfFlowContent[2];

            double bottomUsed = 0;
            PdfVisualRectangle[] measurementRectangles = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
            ResetLayout();
            // sort out layout and check for overflow
            int overflow = LayoutContent(0, 0, containerWidth, containerHeight, measurementRectangles, ref bottomUsed);
            m_layoutPassCount = 0;
            // if no overflow
            if (overflow == 1)
            {
                results[0] = this;
                results[1] = null;
            }
            else // all overflow
            {
                results[0] = null;
                results[1] = this;
            }

            return results;
        }

        /// <summary>
        /// When overridden in a derived class, resets content for recalculation.
        /// </summary>
        internal override void ResetLayout()
        {
            m_layoutPassCount = 0;
        }

        /// <summary>
        /// When overridden in a derived class, lays out the content in the available space and checks whether it fits on the current page.
        /// </summary>
        /// <param name="left">Left offset of the content.</param>
        /// <param name="top">Top offset of the content.</param>
        /// <param name="width">Content available width.</param>
        /// <param name="height">Content available height.</param>
        /// <param name="bounds">On return contains the content drawing, inner and outer bounds.</param>
        /// <param name="usedHeight">On return contains the height used by the content.</param>
        /// <returns>
        /// <b>1</b> if all content entirely fits on the current page.
        /// <b>0</b> if all content entirely fits on the new page.
        /// <b>-1</b> if content partially overflow to the new page.
        /// </returns>
        internal override int LayoutContent(double left, double top, double width, double height, PdfVisualRectangle[] bounds, ref double usedHeight)
        {
            PdfPoint drawLocation = new PdfPoint();
            PdfSize drawSize = new PdfSize();
            PdfPoint measureLocation = new PdfPoint();
            PdfSize measureSize = new PdfSize();

            usedHeight = 0;

            m_layoutPassCount++;

            // The ratio is width over height of the form XObject itself. It is used only when
            // exactly one of the requested dimensions is zero, so that the other side keeps the
            // aspect ratio. For example, a 200 by 100 form with width 50 gives a height of 25.
            double ratio = m_formXObject.Width * 1.0 / m_formXObject.Height;

            // When both requested dimensions are zero, the form is drawn at its natural size. In
            // that case SizeIsRelativeToAvailableSpace is ignored.
            if (m_formXObjectWidth == 0 && m_formXObjectHeight == 0)
            {
                drawSize.Width = m_formXObject.Width;
                drawSize.Height = m_formXObject.Height;
            }
            else
            {
                // In relative mode the stored width and height are percentages of the available
                // space. For example, a width of 50 in a space 400 wide gives 200 points.
                if (m_sizeIsRelativeToAvailableSpace)
                {
                    drawSize.Width = width * m_formXObjectWidth / 100.0;
                    drawSize.Height = height * m_formXObjectHeight / 100.0;
                }
                else
                {
                    drawSize.Width = m_formXObjectWidth;
                    drawSize.Height = m_formXObjectHeight;
                }

                // A zero dimension is derived from the other one and the aspect ratio. This runs
                // after the relative scaling, so the derived side follows the already scaled side.
                if (m_formXObjectHeight == 0)
                    drawSize.Height = drawSize.Width / ratio;
                else if (m_formXObjectWidth == 0)
                    drawSize.Width = drawSize.Height * ratio;
            }

            // The result starts as "fits on the current page" (1). It is changed to -1 only on the
            // first layout pass, so a later pass never reports overflow again.
            m_currentPage = 1;

            // The width check counts inner and outer margins on both sides. The height check below
            // counts only the top margins, so a block whose bottom margins cross the page edge
            // still counts as fitting.
            if (drawSize.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > width)
            {
                // Only the first pass after ResetLayout can report overflow. If the block is
                // too wide even on a fresh page, the next pass accepts it instead of moving it
                // forever.
                if (m_layoutPassCount == 1)
                {
                    m_currentPage = -1;
                }
            }
            else if (drawSize.Height + InnerMargins.Top + OuterMargins.Top > height && m_layoutPassCount == 1)
            {
                m_currentPage = -1;
            }

            // When overflow is reported, the locations and sizes stay zero. The bounds are still
            // filled in from those zeros below, relative to left and top.
            if (m_currentPage == 1)
            {
                measureSize.Width = drawSize.Width + InnerMargins.Left + InnerMargins.Right;
                measureSize.Height = drawSize.Height + InnerMargins.Top + InnerMargins.Bottom;

                switch (m_horizontalAlign)
                {
                    case PdfGraphicAlign.Near:
                        {
                            drawLocation.X = OuterMargins.Left + InnerMargins.Left;
                            break;
                        }
                    case PdfGraphicAlign.Center:
                        {
                            // Centering uses the full available width without margins, and is then
                            // clamped so the drawing never starts left of the left margins.
                            drawLocation.X = (width - drawSize.Width) / 2.0;
                            if (drawLocation.X < (InnerMargins.Left + OuterMargins.Left))
                                drawLocation.X = (InnerMargins.Left + OuterMargins.Left);
                            break;
                        }
                    case PdfGraphicAlign.Far:
                        {
                            // The Far alignment can produce a negative X when the drawing is wider
                            // than the space minus the right margins. Only Center is clamped.
                            drawLocation.X = width - drawSize.Width - InnerMargins.Right - OuterMargins.Right;
                            break;
                        }
                }

                switch (m_verticalAlign)
                {
                    case PdfGraphicAlign.Near:
                        {
                            drawLocation.Y = OuterMargins.Top + InnerMargins.Top;
                            // Only Near alignment reports just the block's own height. Center and
                            // Far claim the whole available height, so nothing else follows below
                            // on that page.
                            usedHeight = drawSize.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
                            break;
                        }
                    case PdfGraphicAlign.Center:
                        {
                            drawLocation.Y = (height - drawSize.Height) / 2.0;
                            if (drawLocation.Y < (InnerMargins.Top + OuterMargins.Top))
                                drawLocation.Y = (InnerMargins.Top + OuterMargins.Top);
                            usedHeight = height;
                            break;
                        }
                    case PdfGraphicAlign.Far:
                        {
                            drawLocation.Y = height - drawSize.Height - InnerMargins.Bottom - OuterMargins.Bottom;
                            usedHeight = height;
                            break;
                        }
                }

                // The inner rectangle starts one inner margin before the drawing. The outer
                // rectangle below extends one further outer margin.
                measureLocation.X = drawLocation.X - InnerMargins.Left;
                measureLocation.Y = drawLocation.Y - InnerMargins.Top;
            }

            // calculate bounding box elements
            bounds[0].Left = left + drawLocation.X;
            bounds[0].Top = top + drawLocation.Y;
            bounds[0].Width = drawSize.Width;
            bounds[0].Height = drawSize.Height;

            bounds[1].Left = left + measureLocation.X;
            bounds[1].Top = top + measureLocation.Y;
            bounds[1].Width = measureSize.Width;
            bounds[1].Height = measureSize.Height;

            bounds[2].Left = left + measureLocation.X - OuterMargins.Left;
            bounds[2].Top = top + measureLocation.Y - OuterMargins.Top;
            bounds[2].Width = measureSize.Width + OuterMargins.Left + OuterMargins.Right;
            bounds[2].Height = measureSize.Height + OuterMargins.Top + OuterMargins.Bottom;

            return m_currentPage;
        }

        /// <summary>
        /// When overridden in a derived class, draws content parts that should be shown on current page.
        /// </summary>
        /// <param name="graph">
        /// <see cref="PdfGraphics"/> to which content should be drawn.
        /// </param>
        /// <param name="containerWidth">A <see langword="double"/> value that is the width of the parent container.</param>
        /// <param name="containerHeight">A <see langword="double"/> value that is the height of the parent container.</param>
        /// <param name="containerOffset">A <see langword="double"/> value that is the total offset of the content parts on the current page.</param>
        /// <param name="contentOffset">A <see langword="double"/> value that is the offset of the content.</param>
        /// <param name="measurementRectangles">Content drawing, inner and outer bounds.</param>
        internal override void DrawContent(PdfGraphics graph, double containerWidth, double containerHeight, double containerOffset, double contentOffset, PdfVisualRectangle[] measurementRectangles)
        {
            // This assumes the graphics object is a PdfPageGraphics. With any other graphics the
            // cast yields null and the following member access throws.
            OnBeforeContentDraw((graph as PdfPageGraphics).GraphicsContainer as PdfPage, measurementRectangles);

            // The background fills the inner bounds and is marked as an artifact, so it stays
            // outside the logical structure.
            if (this.Background != null)
            {
                graph.BeginArtifactMarkedContent();
                graph.DrawRectangle(this.Background, measurementRectangles[1].Left, measurementRectangles[1].Top, measurementRectangles[1].Width, measurementRectangles[1].Height);
                graph.EndMarkedContent();
            }

            if (this.structureElement != null)
            {
                if (this.structureElement.GenerateMarkedContentSequence)
                    graph.BeginStructureElement(this.structureElement);

                // Only when the structure element's child is an object reference is the form
                // mapped in the structure tree and the reference tied to the current page.
                PdfObjectReference co = this.structureElement.Children as PdfObjectReference;

                if (co != null)
                {
                    (graph.GraphicsContainer as PdfPage).Document.StructureTree.MapObjectReference(m_formXObject, this.structureElement);
                    co.Page = graph.GraphicsContainer as PdfPage;
                }
            }

            // The form is scaled into the drawing bounds computed by LayoutContent, not into its
            // natural size.
            graph.DrawFormXObject(m_formXObject, measurementRectangles[0].Left, measurementRectangles[0].Top, measurementRectangles[0].Width, measurementRectangles[0].Height);

            if (this.structureElement != null)
            {
                if (this.structureElement.GenerateMarkedContentSequence)
                    graph.EndStructureElement();
            }

            OnAfterContentDraw((graph as PdfPageGraphics).GraphicsContainer as PdfPage, measurementRectangles);
        }

        /// <summary>
        /// When overridden in a derived class, attach content logical structure elements to logical structure tree.
        /// </summary>
        /// <param name="parent">Parent element to which child elements should be attached.</param>
        internal override void AttachStructureElements(PdfStructureElement parent)
        {
            // The element is chosen in this order: one already set on the content, then the form's
            // own element, then a new "Figure" element.
            if (this.structureElement == null)
                this.structureElement = m_formXObject.StructureElement;

            if (this.structureElement == null)
                this.structureElement = new PdfStructureElement("Figure");

            // When a wrapper element is used, the form's own element is nested under it instead of
            // being attached to the parent directly.
            if (this.structureElement != m_formXObject.StructureElement && m_formXObject.StructureElement != null)
                this.structureElement.AppendChild(m_formXObject.StructureElement);

            parent.AppendChild(this.structureElement);
        }
        #endregion
    }
}
