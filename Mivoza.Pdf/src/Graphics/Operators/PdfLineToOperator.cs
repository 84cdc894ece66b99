using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF line to operator.
    /// </summary>
    public class PdfLineToOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// Coordinates are in user space; no check is made, and NaN or infinity is written as
        /// given.
        /// </summary>
        private Double targetX;
        private Double targetY;
        
        #endregion
        #region Constructors

        /// <summary>
        /// Create new instance of the PdfLineToOperator class.
        /// </summary>
        public 
        PdfLineToOperator()
            :
            base(PdfContentStreamOperatorType.LineTo)
        {
        }
        
        /// <summary>
        /// Create new instance of the PdfLineToOperator class.
        /// </summary>
        /// <param name="x">Target point X.</param>
        /// <param name="y">Target point Y.</param>
        public 
        PdfLineToOperator(Double x, Double y)
            :
            base(PdfContentStreamOperatorType.LineTo)
        {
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
            // Writes "x y" before the code, for example 100, 200 gives "100 200 l".
            PdfTokenWriter.WriteNumbers(stream, targetX, targetY);

            base.Write(stream);
        }

        #endregion
    }
}
