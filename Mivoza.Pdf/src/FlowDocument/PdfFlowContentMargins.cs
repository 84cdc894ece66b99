using System;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents the class that encapsulate content margins.
    /// </summary>
    public class PdfFlowContentMargins
    {
        #region --== Private Members ==--

        private double m_left;
        private double m_right;
        private double m_top;
        private double m_bottom;

        #endregion

        #region --== Constructors ==--

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class.
        /// Set margins to zero.
        /// </summary>
        public PdfFlowContentMargins()
            : this(0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class.
        /// </summary>
        /// <param name="margins"><see cref="Double"/> that represents the value to be set to all margins.</param>
        public PdfFlowContentMargins(double margins)
            : this(margins, margins, margins, margins)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class with specified values.
        /// </summary>
        /// <param name="left"><see cref="Double"/> that represents left margin.</param>
        /// <param name="right"><see cref="Double"/> that represents right margin.</param>
        /// <param name="top"><see cref="Double"/> that represents top margin.</param>
        /// <param name="bottom"><see cref="Double"/> that represents bottom margin.</param>
        public PdfFlowContentMargins(double left, double right, double top, double bottom)
        {
            // Margins are not validated, so negative values are accepted and shrink the computed
            // bounds.
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowContentMargins"/> class as a copy of source.
        /// </summary>
        /// <param name="margins"><see cref="PdfFlowContentMargins"/> that should be copied.</param>
        public PdfFlowContentMargins(PdfFlowContentMargins margins)
        {
            // Unlike the borders copy constructor, a null source is rejected here with
            // ArgumentNullException.
            if (margins == null)
                throw new ArgumentNullException("margins");

            m_left = margins.m_left;
            m_right = margins.m_right;
            m_top = margins.m_top;
            m_bottom = margins.m_bottom;
        }

        #endregion

        #region --== Public Members ==--

        /// <summary>
        /// Gets or sets the left margin.
        /// </summary>
        public double Left
        {
            get
            {
                return m_left;
            }
            set
            {
                m_left = value;
            }
        }

        /// <summary>
        /// Gets or sets the right margin.
        /// </summary>
        public double Right
        {
            get
            {
                return m_right;
            }
            set
            {
                m_right = value;
            }
        }

        /// <summary>
        /// Gets or sets the top margin.
        /// </summary>
        public double Top
        {
            get
            {
                return m_top;
            }
            set
            {
                m_top = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottom margin.
        /// </summary>
        public double Bottom
        {
            get
            {
                return m_bottom;
            }
            set
            {
                m_bottom = value;
            }
        }
        #endregion
    }
}
