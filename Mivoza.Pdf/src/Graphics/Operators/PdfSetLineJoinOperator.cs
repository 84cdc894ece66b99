/*
 * Models the content-stream instruction that sets the line-join style. It stores a PdfLineJoin
 * value and writes its numeric code as an integer ahead of the operator emitted by the base class.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    public class PdfSetLineJoinOperator : PdfContentStreamOperator
    {
        private PdfLineJoin lineJoin;

        #region Constructors and Destructor

        public PdfSetLineJoinOperator()
            : base(PdfContentStreamOperatorType.SetLineJoin)
        {
        }

        public PdfSetLineJoinOperator(PdfLineJoin lineJoin)
            : base(PdfContentStreamOperatorType.SetLineJoin)
        {
            this.lineJoin = lineJoin;
        }

        #endregion //Constructors and Destructor

        #region Public Properties

        public PdfLineJoin LineJoin
        {
            get
            {
                return lineJoin;
            }
            set
            {
                lineJoin = value;
            }
        }

        #endregion //Public Properties

        #region Internal Methods

        internal override void Write(System.IO.Stream stream)
        {
            // The enum's underlying value is written directly, so it must equal the PDF code (0
            // miter, 1 round, 2 bevel); nothing here checks the range.
            PdfTokenWriter.WriteIntegers(stream, new long[] { (int)lineJoin });

            base.Write(stream);
        }

        #endregion //Internal Methods
    }

}
