/*
 * Models the content-stream instruction that sets the fill colour to a single gray level kept in
 * 0..1. Write puts that number before the operator emitted by the base class.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetGrayFillOperator : PdfContentStreamOperator
    {
        private double gray;

        #region Constructors and Destructor

        public PdfSetGrayFillOperator()
            : base(PdfContentStreamOperatorType.SetGrayFill)
        {
        }

        public PdfSetGrayFillOperator(double g)
            : base(PdfContentStreamOperatorType.SetGrayFill)
        {
            // Goes through the setter so the argument is clamped at construction as well.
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
                // In DeviceGray 0 is black and 1 is white; e.g. 1.2 is stored as 1 and -0.5 as 0,
                // while NaN passes through unchanged.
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
