/*
 * Holds one miter-limit number and writes it as the single operand, followed by the operator that
 * base.Write emits. The constructor and the M setter both assign the field directly, so whatever
 * value was assigned last is what Write puts out.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Sets the miter limit. The value is written unchecked.
    /// </summary>
    public class PdfSetMiterLimitOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The parameterless constructor leaves this at 0, and it stays 0 until M is set.
        /// </summary>
        private double miterLimit;

        #region Constructors and Destructor

        public PdfSetMiterLimitOperator()
            : base(PdfContentStreamOperatorType.SetMiterLimit)
        {
        }

        public PdfSetMiterLimitOperator(double m)
            : base(PdfContentStreamOperatorType.SetMiterLimit)
        {
            miterLimit = m;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double M
        {
            get
            {
                return miterLimit;
            }
            set
            {
                miterLimit = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // This is the single operand, written before the operator.
            PdfTokenWriter.WriteNumbers(stream, new double[] { miterLimit });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
