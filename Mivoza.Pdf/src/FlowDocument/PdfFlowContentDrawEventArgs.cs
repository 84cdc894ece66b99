using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// The event argument that is passed to <see cref="PdfFlowContent.BeforeContentDraw"/> and <see cref="PdfFlowContent.AfterContentDraw"/> events.
    /// </summary>
    public class PdfFlowContentDrawEventArgs : EventArgs
    {
        #region --== Private and Internal Members ==--

        /// <summary>
        /// The page may be null when the graphics target is not a page.
        /// </summary>
        private PdfPage m_page;
        private PdfFlowContent m_content;
        private PdfVisualRectangle m_contentBounds;
        private PdfVisualRectangle m_contentInnerBounds;
        private PdfVisualRectangle m_contentOuterBounds;

        /// <summary>
        /// The bounds are assigned afterwards through the internal setters. The raising code
        /// decides whether they are copies or shared instances.
        /// </summary>
        internal PdfFlowContentDrawEventArgs(PdfPage page, PdfFlowContent content)
        {
            m_page = page;
            m_content = content;
        }

        #endregion

        #region --== Public Members ==--

        /// <summary>
        /// A <see cref="PdfPage"/> to which content is drawn.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return m_page;
            }
        }

        /// <summary>
        /// A <see cref="PdfFlowContent"/> that is subject to drawing.
        /// </summary>
        public PdfFlowContent Content
        {
            get
            {
                return m_content;
            }
        }

        /// <summary>
        /// A <see cref="PdfVisualRectangle"/> structure that represents actual content drawing bounds.
        /// </summary>
        public PdfVisualRectangle ContentBounds
        {
            get
            {
                return m_contentBounds;
            }
            internal set
            {
                m_contentBounds = value;
            }
        }

        /// <summary>
        /// A <see cref="PdfVisualRectangle"/> structure that represents actual content drawing inner bounds.
        /// This bounds are limited with <see cref="PdfFlowContent.InnerMargins"/>.
        /// </summary>
        public PdfVisualRectangle ContentInnerBounds
        {
            get
            {
                return m_contentInnerBounds;
            }
            internal set
            {
                m_contentInnerBounds = value;
            }
        }

        /// <summary>
        /// A <see cref="PdfVisualRectangle"/> structure that represents actual content drawing outer bounds.
        /// This bounds are inflated with <see cref="PdfFlowContent.OuterMargins"/>.
        /// </summary>
        public PdfVisualRectangle ContentOuterBounds
        {
            get
            {
                return m_contentOuterBounds;
            }
            internal set
            {
                m_contentOuterBounds = value;
            }
        }
        #endregion
    }
}
