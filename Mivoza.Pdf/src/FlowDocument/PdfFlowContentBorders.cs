using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the content borders.
    /// </summary>
    public class PdfFlowContentBorders
    {
        #region --== Private Members ==--

        private PdfPen m_top;
        /// <summary>
        /// Each flag records that the matching side was explicitly assigned, even to null. This
        /// lets a side that was set to no pen be told apart from one never set.
        /// </summary>
        private bool m_topSet;
        private PdfPen m_right;
        private bool m_rightSet;
        private PdfPen m_bottom;
        private bool m_bottomSet;
        private PdfPen m_left;
        private bool m_leftSet;

        #endregion

        #region --== Constructors ==--

        /// <summary>
        /// Initializes a new empty instance of the <see cref="PdfFlowContentBorders"/> class.
        /// </summary>
        public PdfFlowContentBorders()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentBorders"/> class as a copy of source.
        /// </summary>
        /// <param name="source"><see cref="PdfFlowContentBorders"/> object that should be copied.</param>
        public PdfFlowContentBorders(PdfFlowContentBorders source)
        {
            // The copy is shallow: the pen instances are shared with the source. A null source
            // throws a NullReferenceException here.
            m_top = source.m_top;
            m_topSet = source.m_topSet;
            m_left = source.m_left;
            m_leftSet = source.m_leftSet;
            m_bottom = source.m_bottom;
            m_bottomSet = source.m_bottomSet;
            m_right = source.m_right;
            m_rightSet = source.m_rightSet;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentBorders"/> class.
        /// </summary>
        /// <param name="border"><see cref="PdfPen"/> that represents content borders pen.</param>
        public PdfFlowContentBorders(PdfPen border)
        {
            // The properties are used instead of the fields so that all four "set" flags become
            // true, even when the border is null.
            this.Top = border;
            this.Right = border;
            this.Bottom = border;
            this.Left = border;
        }
        #endregion

        #region --== Public Members ==--

        /// <summary>
        /// Gets or sets the top border pen.
        /// </summary>
        public PdfPen Top
        {
            get
            {
                return m_top;
            }
            set
            {
                m_top = value;
                m_topSet = true;
            }
        }

        internal bool TopSet
        {
            get
            {
                return m_topSet;
            }
            set
            {
                m_topSet = value;
            }
        }

        /// <summary>
        /// Gets or sets the right border pen.
        /// </summary>
        public PdfPen Right
        {
            get
            {
                return m_right;
            }
            set
            {
                m_right = value;
                m_rightSet = true;
            }
        }

        internal bool RightSet
        {
            get
            {
                return m_rightSet;
            }
            set
            {
                m_rightSet = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottom border pen.
        /// </summary>
        public PdfPen Bottom
        {
            get
            {
                return m_bottom;
            }
            set
            {
                m_bottom = value;
                m_bottomSet = true;
            }
        }

        internal bool BottomSet
        {
            get
            {
                return m_bottomSet;
            }
            set
            {
                m_bottomSet = value;
            }
        }

        /// <summary>
        /// Gets or sets the left border pen.
        /// </summary>
        public PdfPen Left
        {
            get
            {
                return m_left;
            }
            set
            {
                m_left = value;
                m_leftSet = true;
            }
        }

        internal bool LeftSet
        {
            get
            {
                return m_leftSet;
            }
            set
            {
                m_leftSet = value;
            }
        }
        #endregion
    }
}
