using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF move text position operator.
    /// </summary>
    public class PdfMoveTextPositionOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// The offsets are relative to the start of the current line, not absolute positions.
        /// </summary>
        private Double translationX;
        private Double translationY;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Create new instance of the PdfMoveTextPositionOperator class.
        /// </summary>
        public 
        PdfMoveTextPositionOperator()
            :
            base(PdfContentStreamOperatorType.MoveTextPosition)
        {
        }
        
        /// <summary>
        /// Create new instance of the PdfMoveTextPositionOperator class.
        /// </summary>
        /// <param name="tx">The translation of the text position in the x axis.</param>
        /// <param name="ty">The translation of the text position in the y axis.</param>
        public 
        PdfMoveTextPositionOperator(Double tx, Double ty)
            :
            base(PdfContentStreamOperatorType.MoveTextPosition)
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
            // Writes "tx ty Td", for example 0, -14 moves to the next line 14 units lower.
            PdfTokenWriter.WriteNumbers(stream, translationX, translationY);

            base.Write(stream);
        }

        #endregion
    }
}
