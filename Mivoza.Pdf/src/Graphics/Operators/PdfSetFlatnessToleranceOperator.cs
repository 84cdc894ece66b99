/*
 * Models the content-stream instruction that sets the flatness tolerance. It holds a single number
 * and writes it ahead of the operator that the base class emits.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetFlatnessToleranceOperator : PdfContentStreamOperator
    {
        private double flatness;

        #region Constructors and Destructor

        public PdfSetFlatnessToleranceOperator()
            : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
        {
        }

        public PdfSetFlatnessToleranceOperator(double i)
            : base(PdfContentStreamOperatorType.SetFlatnessTolerance)
        {
            flatness = i;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double I
        {
            get
            {
                return flatness;
            }
            set
            {
                // Clamps into 0..100, the range PDF allows for flatness: e.g. 150 is stored as 100
                // and -3 as 0.
                flatness = (value < 0 ? 0 : (value > 100 ? 100 : value));
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // Wrapped in a one-element array because WriteNumbers takes a sequence of operands.
            PdfTokenWriter.WriteNumbers(stream, new double[] { flatness });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
