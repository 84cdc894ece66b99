/*
 * Models the content-stream instruction that sets the line-cap style. It stores a PdfLineCap value
 * and writes its numeric code as an integer before the operator the base class emits.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetLineCapOperator : PdfContentStreamOperator
    {
        private PdfLineCap lineCap;

        #region Constructors and Destructor

        public PdfSetLineCapOperator()
            : base(PdfContentStreamOperatorType.SetLineCap)
        {
        }

        public PdfSetLineCapOperator(PdfLineCap lineCap)
            : base(PdfContentStreamOperatorType.SetLineCap)
        {
            this.lineCap = lineCap;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public PdfLineCap LineCap
        {
            get
            {
                return lineCap;
            }
            set
            {
                lineCap = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // The enum's underlying number is what appears in the stream, so the enum values must
            // match the PDF codes (0 butt, 1 round, 2 projecting square); no range check is done.
            PdfTokenWriter.WriteIntegers(stream, new long[] { (int)lineCap });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
