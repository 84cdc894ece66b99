using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF set CMYK fill operator.
    /// </summary>
    public class PdfSetCmykFillOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// Each component is kept in the range 0 to 1 by the property setters.
        /// </summary>
        private Double cyan;
        private Double magenta;
        private Double yellow;
        private Double key;

        #endregion

        #region Constructors

        /// <summary>
        /// Create new instance of the PdfSetCmykFillOperator class.
        /// </summary>
        public 
        PdfSetCmykFillOperator()
            :
            base(PdfContentStreamOperatorType.SetCmykFill)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfSetCmykFillOperator class.
        /// </summary>
        /// <param name="c">Cyan color value. This is a decimal number between 0 and 1.</param>
        /// <param name="m">Magenta color value. This is a decimal number between 0 and 1.</param>
        /// <param name="y">Yellow color value. This is a decimal number between 0 and 1.</param>
        /// <param name="k">Key color value. This is a decimal number between 0 and 1.</param>
        public 
        PdfSetCmykFillOperator(Double c, Double m, Double y, Double k)
            :
            base(PdfContentStreamOperatorType.SetCmykFill)
        {
            // Goes through the setters rather than the fields, so constructor arguments are
            // clamped too, for example 1.5 becomes 1 and -0.2 becomes 0.
            C = c;
            M = m;
            Y = y;
            K = k;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets Cyan color value.
        /// <para>Must be value between 0 and 1.</para>
        /// </summary>
        public Double
        C
        {
            get { return cyan; }
            // NaN fails both comparisons and is stored unchanged; every other value is clamped to
            // 0 to 1.
            set { cyan = value < 0 ? 0 : value > 1 ? 1 : value; }
        }

        /// <summary>
        /// Gets or sets Magenta color value.
        /// <para>Must be value between 0 and 1.</para>
        /// </summary>
        public Double
        M
        {
            get { return magenta; }
            set { magenta = value < 0 ? 0 : value > 1 ? 1 : value; }
        }

        /// <summary>
        /// Gets or sets Yellow color value.
        /// <para>Must be value between 0 and 1.</para>
        /// </summary>
        public Double
        Y
        {
            get { return yellow; }
            set { yellow = value < 0 ? 0 : value > 1 ? 1 : value; }
        }

        /// <summary>
        /// Gets or sets Key color value.
        /// <para>Must be value between 0 and 1.</para>
        /// </summary>
        public Double
        K
        {
            get { return key; }
            set { key = value < 0 ? 0 : value > 1 ? 1 : value; }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the PDF syntax presentation of the current content stream operator.
        /// </summary>
        /// <param name="stream">The stream where PDF syntax presentation of the operator will be saved.</param>
        internal 
        override 
        void
        Write(Stream stream)
        {
            // The order must stay c m y k; for example full black is written "0 0 0 1 k".
            PdfTokenWriter.WriteNumbers(stream, cyan, magenta, yellow, key);

            base.Write(stream);
        }

        #endregion
    }
}
