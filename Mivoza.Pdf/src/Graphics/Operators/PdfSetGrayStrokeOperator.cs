/*
 * Models the content-stream instruction that sets the stroking colour to one gray level. The level
 * is clamped into 0..1 and written before the operator that the base class emits.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetGrayStrokeOperator : PdfContentStreamOperator
    {
        private double gray;

        #region Constructors and Destructor

        public PdfSetGrayStrokeOperator()
            : base(PdfContentStreamOperatorType.SetGrayStroke)
        {
        }

        public PdfSetGrayStrokeOperator(double g)
            : base(PdfContentStreamOperatorType.SetGrayStroke)
        {
            // Uses the G setter so constructor input is clamped too.
            G = g;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double G
        {
            get
            {
                return gray;
            }
            set
            {
                // Out-of-range levels are pinned to the nearest bound, e.g. 3 becomes 1 and -1
                // becomes 0; 0 strokes black and 1 strokes white.
                gray = (value < 0 ? 0 : (value > 1 ? 1 : value));
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            PdfTokenWriter.WriteNumbers(stream, new double[] { gray });
            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
