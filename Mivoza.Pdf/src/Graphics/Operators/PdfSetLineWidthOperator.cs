/*
 * Models the content-stream instruction that sets the stroke line width. It stores one unchecked
 * number and writes it before the operator the base class emits.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetLineWidthOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Not clamped: any value is written as given; in PDF a width of 0 means the thinnest line
        /// the device can render.
        /// </summary>
        private double lineWidth;

        #region Constructors and Destructor

        public PdfSetLineWidthOperator()
            : base(PdfContentStreamOperatorType.SetLineWidth)
        {
        }

        public PdfSetLineWidthOperator(double w)
            : base(PdfContentStreamOperatorType.SetLineWidth)
        {
            lineWidth = w;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double W
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            PdfTokenWriter.WriteNumbers(stream, new double[] { lineWidth });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
