/*
 * Models the content-stream instruction that sets the line dash pattern from an array of dash and
 * gap lengths plus a starting phase. Write emits them as a bracketed array and a number, before
 * the operator from the base class.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetLineDashPatternOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Alternating on and off lengths in user-space units; stored by reference without copying
        /// or validation.
        /// </summary>
        private double[] dashArray;
        /// <summary>
        /// Distance into the pattern at which the dash starts, e.g. [3 2] with phase 1 begins with
        /// 2 units of dash.
        /// </summary>
        private double dashPhase;

        #region Constructors and Destructor

        public PdfSetLineDashPatternOperator()
            : base(PdfContentStreamOperatorType.SetLineDashPattern)
        {
        }

        public PdfSetLineDashPatternOperator(double[] dashArray, double dashPhase)
            : base(PdfContentStreamOperatorType.SetLineDashPattern)
        {
            this.dashArray = dashArray;
            this.dashPhase = dashPhase;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double[] DashArray
        {
            get
            {
                return dashArray;
            }
            set
            {
                dashArray = value;
            }
        }

        public double DashPhase
        {
            get
            {
                return dashPhase;
            }
            set
            {
                dashPhase = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // The brackets are always written, so a null array becomes [], which PDF reads as a
            // solid line, rather than a missing operand.
            stream.WriteByte((byte)'[');
            if (dashArray != null)
            {
                PdfTokenWriter.WriteNumbers(stream, dashArray);
            }
            
            stream.WriteByte((byte)']');
            // Separates the closing bracket from the phase number that follows.
            stream.WriteByte((byte)' ');
            PdfTokenWriter.WriteNumbers(stream, new double[] { dashPhase });
            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
