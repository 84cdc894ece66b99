using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF move to operator.
    /// </summary>
    public class PdfMoveToOperator : PdfContentStreamOperator
    {
        #region Private Fields
        
        /// <summary>
        /// Starts a new subpath at this point; no check is made on the values.
        /// </summary>
        private Double targetX;
        private Double targetY;
        
        #endregion
        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfMoveToOperator class.
        /// </summary>
        public 
        PdfMoveToOperator()
            :
            base(PdfContentStreamOperatorType.MoveTo)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfMoveToOperator class.
        /// </summary>
        /// <param name="x">Target point X.</param>
        /// <param name="y">Target point Y.</param>
        public 
        PdfMoveToOperator(Double x, Double y)
            :
            base(PdfContentStreamOperatorType.MoveTo)
        {
            // No validation is done; any Double is stored and written as given.
            targetX = x;
            targetY = y;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets the X coordinate of the target point.
        /// </summary>
        public Double
        X
        {
            get { return targetX; }
            set { targetX = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate of the target point.
        /// </summary>
        public Double
        Y
        {
            get { return targetY; }
            set { targetY = value; }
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
            // Writes "x y m", for example 10, 20 gives "10 20 m".
            PdfTokenWriter.WriteNumbers(stream, targetX, targetY);

            base.Write(stream);
        }

        #endregion
    }
}
