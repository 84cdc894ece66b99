/*
 * Models the content-stream instruction that sets the fill colour from optional numeric components
 * and an optional pattern name. Both parts are stored as given, without validation or copying.
 * Write emits whichever parts are present, components first and then the name, before the base
 * class writes the operator.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetFillColorNOperator : PdfContentStreamOperator
    {
        /// <summary>
        /// Held by reference, so changes the caller makes to the array after assignment appear in
        /// the next Write.
        /// </summary>
        private double[] colorComponents;
        private PdfCosName patternId;

        #region Constructors and Destructor

        public PdfSetFillColorNOperator()
            : base(PdfContentStreamOperatorType.SetFillColorN)
        {
        }

        /// <summary>
        /// Either argument may be null; Write skips a null part rather than failing.
        /// </summary>
        public PdfSetFillColorNOperator(double[] colorComponents, PdfCosName patternID)
            : base(PdfContentStreamOperatorType.SetFillColorN)
        {
            this.colorComponents = colorComponents;
            this.patternId = patternID;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public double[] ColorComponents
        {
            get
            {
                return colorComponents;
            }
            set
            {
                colorComponents = value;
            }
        }

        public PdfCosName PatternID
        {
            get
            {
                return patternId;
            }
            set
            {
                patternId = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // Components come before the name, matching the PDF operand order where a pattern name
            // is the last operand.
            if (colorComponents != null)
            {
                PdfTokenWriter.WriteNumbers(stream, colorComponents);
            }

            if (patternId != null)
            {
                PdfTokenWriter.WriteText(stream, patternId.Value);
                // Separates the name from the operator token that base.Write appends.
                stream.WriteByte((byte)' ');
            }
            
            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
