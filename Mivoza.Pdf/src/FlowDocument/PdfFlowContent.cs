using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the base class for the graphic flow document content.
    /// </summary>
    public abstract class PdfFlowContent
    {
        #region --== Public Events ==--

        /// <summary>
        /// Occurs before content is drawn on page.
        /// </summary>
        public event EventHandler<PdfFlowContentDrawEventArgs> BeforeContentDraw;

        /// <summary>
        /// Occurs after content is drawn on page.
        /// </summary>
        public event EventHandler<PdfFlowContentDrawEventArgs> AfterContentDraw;

        #endregion

        #region --== Private and Protected Members ==--

        /// <summary>
        /// Content height.
        /// </summary>
        protected double contentHeight;
        /// <summary>
        /// Width that was used to calculate content height.
        /// </summary>
        protected double widthForContentHeight;

        /// <summary>
        /// Both margin objects are never null. The constructor creates them and the setters reject
        /// null.
        /// </summary>
        private PdfFlowContentMargins m_innerMargins;
        private PdfFlowContentMargins m_outerMargins;
        private PdfBrush m_background;
        private string m_destinationName;
        private object m_tag;
        /// <summary>
        /// This field is exposed through StructureElement and may be replaced during AttachStructureElements
        /// in derived types.
        /// </summary>
        protected PdfStructureElement structureElement;

        #endregion

        #region --== Constructors ==--

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContent"/> class.
        /// </summary>
        public PdfFlowContent()
        {
            m_innerMargins = new PdfFlowContentMargins();
            m_outerMargins = new PdfFlowContentMargins();
        }

        #endregion

        #region --== Public Members ==--

        /// <summary>
        /// Gets or sets the inner margins of the content.
        /// </summary>
        public PdfFlowContentMargins InnerMargins
        {
            get
            {
                return m_innerMargins;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("InnerMargins");

                m_innerMargins = value;
            }
        }

        /// <summary>
        /// Gets or sets the outer margins of the content.
        /// </summary>
        public PdfFlowContentMargins OuterMargins
        {
            get
            {
                return m_outerMargins;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("OuterMargins");

                m_outerMargins = value;
            }
        }

        /// <summary>
        /// Gets or sets the background brush.
        /// </summary>
        public PdfBrush Background
        {
            get
            {
                return m_background;
            }
            set
            {
                m_background = value;
            }
        }

        /// <summary>
        /// Gets or sets the destination name of the content.
        /// </summary>
        public string DestinationName
        {
            get
            {
                return m_destinationName;
            }
            set
            {
                m_destinationName = value;
            }
        }

        /// <summary>
        /// Gets or sets any object.
        /// </summary>
        public object Tag
        {
            get
            {
                return m_tag;
            }
            set
            {
                m_tag = value;
            }
        }

        /// <summary>
        /// Gets or sets the logical structure element of the content.
        /// </summary>
        public PdfStructureElement StructureElement
        {
            get
            {
                return structureElement;
            }

            set
            {
                structureElement = value;
            }
        }

        #endregion

        #region --== Internal Members ==--

        /// <summary>
        /// When overridden in a derived class, gets how content should be left aligned.
        /// </summary>
        /// <returns><see cref="PdfGraphicAlign"/> member value.</returns>
        internal virtual PdfGraphicAlign GetHorizontalAlign()
        {
            // The base implementation always returns Near alignment.
            return PdfGraphicAlign.Near;
        }

        /// <summary>
        /// When overridden in a derived class, resets content for recalculation.
        /// </summary>
        internal virtual void ResetLayout()
        {
        }

        #endregion

        #region --== Protected Members ==--

        /// <summary>
        /// Raises the <see cref="BeforeContentDraw"/> event.
        /// </summary>
        /// <param name="page">Page to which content is drawn.</param>
        /// <param name="contentBounds">Content drawing, inner and outer bounds.</param>
        protected void OnBeforeContentDraw(PdfPage page, PdfVisualRectangle[] contentBounds)
        {
            // The event is raised only when there are subscribers. Handlers receive copies of the
            // bounds, so changing them does not affect drawing.
            if (BeforeContentDraw != null)
            {
                PdfFlowContentDrawEventArgs args = new PdfFlowContentDrawEventArgs(page, this);

                args.ContentBounds = new PdfVisualRectangle(contentBounds[0]);
                args.ContentInnerBounds = new PdfVisualRectangle(contentBounds[1]);
                args.ContentOuterBounds = new PdfVisualRectangle(contentBounds[2]);

                BeforeContentDraw(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="AfterContentDraw"/> event.
        /// </summary>
        /// <param name="page">Page to which content is drawn.</param>
        /// <param name="contentBounds">Content drawing, inner and outer bounds.</param>
        protected void OnAfterContentDraw(PdfPage page, PdfVisualRectangle[] contentBounds)
        {
            if (AfterContentDraw != null)
            {
                PdfFlowContentDrawEventArgs args = new PdfFlowContentDrawEventArgs(page, this);

                // Unlike the before-draw event, handlers here receive the same rectangle instances
                // the layout produced, not copies.
                args.ContentBounds = contentBounds[0];
                args.ContentInnerBounds = contentBounds[1];
                args.ContentOuterBounds = contentBounds[2];

                AfterContentDraw(this, args);
            }
        }

        #endregion

        #region --== Internal Members ==--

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
        internal virtual int LayoutContent(double left, double top, double width, double height, PdfVisualRectangle[] bounds, ref double usedHeight)
        {
            // The base content always reports that it fits on the current page and leaves the
            // bounds and usedHeight untouched.
            return 1;
        }

        /// <summary>
        /// When overridden in a derived class, draws content parts that should be shown on current page.
        /// </summary>
        /// <param name="graphics">
        /// <see cref="PdfGraphics"/> to which content should be drawn.
        /// </param>
        /// <param name="containerWidth">A <see langword="double"/> value that is the width of the parent container.</param>
        /// <param name="containerHeight">A <see langword="double"/> value that is the height of the parent container.</param>
        /// <param name="containerOffset">A <see langword="double"/> value that is the total offset of the content parts on the current page.</param>
        /// <param name="contentOffset">A <see langword="double"/> value that is the offset of the content.</param>
        /// <param name="measurementRectangles">Content drawing, inner and outer bounds.</param>
        internal virtual void DrawContent(PdfGraphics graphics, double containerWidth, double containerHeight, double containerOffset, double contentOffset, PdfVisualRectangle[] measurementRectangles)
        {
        }

        /// <summary>
        /// When overridden in a derived class, gets content height. If presented content has height that depends on the width, for example text, pass actual width that is available to draw content on page.
        /// </summary>
        /// <param name="width">A <see langword="double"/> value that is actual width that is available to draw content on page.</param>
        /// <returns>A <see langword="double"/> value that is the height of the content.</returns>
        /// <remarks>
        /// This method will recalculate the content height each time a new width is passed to this function. 
        /// If content recalculation needed when width is unchanged, then call overloaded <see cref="GetContentHeight(double, bool)"/> member.
        /// </remarks>
        public virtual double GetContentHeight(double width)
        {
            // The base content has no height.
            return 0;
        }

        /// <summary>
        /// When overridden in a derived class, gets content height. If presented content has height that depends on the width, for example text, pass actual width that is available to draw content on page.
        /// </summary>
        /// <param name="width">A <see langword="double"/> value that is actual width that is available to draw content on page.</param>
        /// <param name="recalculate">
        /// A <see langword="boolean"/> value that indicates if content size recalculation is required.
        /// Set to <b>True</b> to recalculate content size when width isn't changed.
        /// Default value is <b>False</b>.
        /// </param>
        /// <returns>Content height.</returns>
        public double GetContentHeight(double width, bool recalculate)
        {
            // Resetting the cached width forces a new measurement unless the requested width is
            // itself zero, which then matches the reset value.
            if (recalculate)
                widthForContentHeight = 0;

            return GetContentHeight(width);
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
        internal virtual PdfFlowContent[] SplitContent(double containerWidth, double containerHeight)
        {
            // The base implementation returns null instead of a two-element array. Callers must
            // handle this for content that does not override it.
            return null;
        }

        /// <summary>
        /// When overridden in a derived class, attach content logical structure elements to logical structure tree.
        /// </summary>
        /// <param name="parent">Parent element to which child elements should be attached.</param>
        internal virtual void AttachStructureElements(PdfStructureElement parent)
        {
        }
        #endregion
    }
}
