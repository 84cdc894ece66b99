using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents collection of PDF content stream operators.
    /// </summary>
    public class PdfContentStreamOperatorCollection : Collection<PdfContentStreamOperator>
    {
        #region Constructors

        /// <summary>
        /// Creates new instance of the PdfContentStreamOperatorCollection class.
        /// </summary>
        public 
        PdfContentStreamOperatorCollection()
        {
        }

        #endregion
    }
}
