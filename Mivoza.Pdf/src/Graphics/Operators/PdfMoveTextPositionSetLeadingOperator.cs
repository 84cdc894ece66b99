using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF move text position and set leading operator.
    /// </summary>
    public class PdfMoveTextPositionSetLeadingOperator : PdfContentStreamOperator
    {
        #region Private Fields
            
        /// <summary>
        /// Same operands as Td; the TD form also sets the leading to minus ty.
        /// </summary>
        private Double translationX;
        private Double translationY;

        #endregion

        #region Constructors

        /// <summary>
        /// Create new instance of the PdfMoveTextPositionSetLeadingOperator class.
        /// </summary>
        public 
        PdfMoveTextPositionSetLeadingOperator()
            :
            base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfMoveTextPositionSetLeadingOperator class.
        /// </summary>
        /// <param name="tx">The translation of the text position in the x axis.</param>
        /// <param name="ty">The translation of the text position in the y axis.</param>
        public 
        PdfMoveTextPositionSetLeadingOperator(Double tx, Double ty)
            :
            base(PdfContentStreamOperatorType.MoveTextPositionSetLeading)
        {
            // No validation is done; any Double is stored and written as given.
            translationX = tx;
            translationY = ty;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets the translation of the text position in the x axis.
        /// </summary>
        public Double
        TX
        {
            get { return translationX; }
            set { translationX = value; }
        }

        /// <summary>
        /// Gets or sets the translation of the text position in the y axis.
        /// </summary>
        public Double
        TY
        {
            get { return translationY; }
            set { translationY = value; }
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
            // Writes "tx ty TD", for example 0, -12 moves down 12 units and sets the leading to
            // 12.
            PdfTokenWriter.WriteNumbers(stream, translationX, translationY);

            base.Write(stream);
        }

        #endregion
    }
}
