/*
 * Models the content-stream instruction that sets the text matrix from six numbers. Write outputs
 * them in the order m11, m12, m21, m22, dx, dy, before the operator emitted by the base class. The
 * values are stored unchecked and correspond to the PDF matrix operands a, b, c, d, e, f. The
 * first four scale, rotate and skew; the last two translate.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetTextMatrixOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Linear part of the matrix; the identity is m11 = 1, m12 = 0, m21 = 0, m22 = 1.
        /// </summary>
        private double m11;
        private double m12;
        private double m21;
        private double m22;
        /// <summary>
        /// Translation part; e.g. (1, 0, 0, 1, 72, 720) places the text origin at x 72, y 720 with
        /// no scaling or rotation.
        /// </summary>
        private double dx;
        private double dy;

        #region Constructors and Destructor

        public PdfSetTextMatrixOperator()
                : base(PdfContentStreamOperatorType.SetTextMatrix)
        {
        }

        /// <summary>
        /// Stores the six values as given, with no normalisation, so callers supply the full
        /// matrix.
        /// </summary>
        public PdfSetTextMatrixOperator(double m11, double m12, double m21, double m22, double dx, double dy)
            : base(PdfContentStreamOperatorType.SetTextMatrix)
        {
            this.m11 = m11;
            this.m12 = m12;
            this.m21 = m21;
            this.m22 = m22;
            this.dx = dx;
            this.dy = dy;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double M11
        {
            get
            {
                return m11;
            }
            set
            {
                m11 = value;
            }
        }

        public double M12
        {
            get
            {
                return m12;
            }
            set
            {
                m12 = value;
            }
        }

        public double M21
        {
            get
            {
                return m21;
            }
            set
            {
                m21 = value;
            }
        }

        public double M22
        {
            get
            {
                return m22;
            }
            set
            {
                m22 = value;
            }
        }

        public double DX
        {
            get
            {
                return dx;
            }
            set
            {
                dx = value;
            }
        }

        public double DY
        {
            get
            {
                return dy;
            }
            set
            {
                dy = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // The order must stay a, b, c, d, e, f as PDF expects; swapping m12 and m21 would
            // reverse the direction of any rotation.
            PdfTokenWriter.WriteNumbers(stream, new double[] { m11, m12, m21, m22, dx, dy });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
