/*
 * Holds one horizontal-scaling number and writes it as the operand ahead of the operator emitted
 * by base.Write. The constructor and the setter both assign the field directly, so any value,
 * including zero or a negative one, reaches the output unchanged.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Sets horizontal text scaling. The value is written unchecked.
    /// </summary>
    public class PdfSetTextHorizontalScalingOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// The parameterless constructor leaves this at 0, and nothing replaces it with another
        /// value before writing.
        /// </summary>
        private double horizontalScaling;

        #region Constructors and Destructor

        public PdfSetTextHorizontalScalingOperator()
            : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
        {
        }

        public PdfSetTextHorizontalScalingOperator(double horizontalScaling)
            : base(PdfContentStreamOperatorType.SetTextHorizontalScaling)
        {
            this.horizontalScaling = horizontalScaling;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double HorizontalScaling
        {
            get
            {
                return horizontalScaling;
            }
            set
            {
                horizontalScaling = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // This is the single operand, written before the operator.
            PdfTokenWriter.WriteNumbers(stream, new double[] { horizontalScaling });

            // The operator has to follow its operand, so this call must stay last.
            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
