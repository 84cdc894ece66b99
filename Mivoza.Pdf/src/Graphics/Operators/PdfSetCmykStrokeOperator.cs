/*
 * Represents a content-stream instruction that sets the stroking colour to a CMYK value and writes
 * it out. The four components live in private fields. They are clamped into the range 0 to 1
 * whenever they pass through the public properties. Write emits them in cyan, magenta, yellow,
 * black order, then hands off to the base class for the operator itself, following PDF's
 * operands-before-operator syntax.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetCmykStrokeOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Component fields, kept within 0..1 by the property setters; they stay 0 when the
        /// parameterless constructor is used.
        /// </summary>
        private double cyan;
        private double magenta;
        private double yellow;
        private double black;

        #region Constructors and Destructor

        public PdfSetCmykStrokeOperator()
            : base(PdfContentStreamOperatorType.SetCmykStroke)
        {
        }

        /// <summary>
        /// Each argument goes through its property so out-of-range input is clamped, e.g. (1.5,
        /// -0.2, 0.3, 1) is stored as (1, 0, 0.3, 1).
        /// </summary>
        public PdfSetCmykStrokeOperator(double c, double m, double y, double k)
            : base(PdfContentStreamOperatorType.SetCmykStroke)
        {
            C = c;
            M = m;
            Y = y;
            K = k;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double C
        {
            get
            {
                return cyan;
            }
            set
            {
                // Values below 0 become 0 and values above 1 become 1; NaN fails both comparisons
                // and is stored unchanged.
                cyan = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        public double M
        {
            get
            {
                return magenta;
            }
            set
            {
                magenta = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        public double Y
        {
            get
            {
                return yellow;
            }
            set
            {
                yellow = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        public double K
        {
            get
            {
                return black;
            }
            set
            {
                black = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // Order matters: the four operands must precede the operator token written by
            // base.Write.
            PdfTokenWriter.WriteNumbers(stream, new double[] { cyan, magenta, yellow, black });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
