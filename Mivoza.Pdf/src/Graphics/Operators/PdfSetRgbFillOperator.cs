/*
 * Models the content-stream instruction that sets the fill colour to an RGB value. Each component
 * passes through a setter that clamps it into 0..1. Write emits red, green and blue in that order,
 * ahead of the operator written by the base class.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetRgbFillOperator : PdfContentStreamOperator
    {
        private double red;
        private double green;
        private double blue;

        #region Constructors and Destructor

        public PdfSetRgbFillOperator()
            : base(PdfContentStreamOperatorType.SetRgbFill)
        {
        }

        /// <summary>
        /// Uses the properties so construction clamps too, e.g. (255, 128, 0) is stored as (1, 1,
        /// 0); components are fractions, not byte values.
        /// </summary>
        public PdfSetRgbFillOperator(double r, double g, double b)
            : base(PdfContentStreamOperatorType.SetRgbFill)
        {
            R = r;
            G = g;
            B = b;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double R
        {
            get
            {
                return red;
            }
            set
            {
                // Below 0 becomes 0 and above 1 becomes 1; a NaN is kept because it fails both
                // tests.
                red = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        public double G
        {
            get
            {
                return green;
            }
            set
            {
                green = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        public double B
        {
            get
            {
                return blue;
            }
            set
            {
                blue = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // Component order is fixed as red, green, blue, the operand order PDF expects.
            PdfTokenWriter.WriteNumbers(stream, new double[] { red, green, blue });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
