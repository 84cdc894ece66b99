/*
 * Models the content-stream instruction that sets text leading, the vertical distance between
 * baselines of consecutive text lines. It stores one unchecked number and writes it before the
 * operator from the base class.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetTextLeadingOperator : PdfContentStreamOperator
    {
        private double textLeading;

        #region Constructors and Destructor

        public PdfSetTextLeadingOperator()
            : base(PdfContentStreamOperatorType.SetTextLeading)
        {
        }

        public PdfSetTextLeadingOperator(double textLeading)
            : base(PdfContentStreamOperatorType.SetTextLeading)
        {
            this.textLeading = textLeading;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double TextLeading
        {
            get
            {
                return textLeading;
            }
            set
            {
                textLeading = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            PdfTokenWriter.WriteNumbers(stream, new double[] { textLeading });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
