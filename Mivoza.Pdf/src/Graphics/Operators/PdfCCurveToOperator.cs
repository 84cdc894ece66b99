using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF cubic bezier curve to operator.
    /// </summary>
    public class PdfCCurveToOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// Operands are kept in the order x1 y1 x2 y2 x3 y3, which is the order they are written
        /// out.
        /// </summary>
        private Double controlX1;
        private Double controlY1;
        private Double controlX2;
        private Double controlY2;
        private Double targetX;
        private Double targetY;

        #endregion

        #region Constructors

        /// <summary>
        /// Create new instance of the PdfCCurveToOperator class.
        /// </summary>
        public 
        PdfCCurveToOperator()
            :
            base(PdfContentStreamOperatorType.CCurveTo)
        {
        }
        
        /// <summary>
        /// Create new instance of the PdfCCurveToOperator class.
        /// </summary>
        /// <param name="x1">First control point X.</param>
        /// <param name="y1">First control point Y.</param>
        /// <param name="x2">Second control point X.</param>
        /// <param name="y2">Second control point Y.</param>
        /// <param name="x3">Target point X.</param>
        /// <param name="y3">Target point Y.</param>
        public 
        PdfCCurveToOperator(Double x1, Double y1, Double x2, Double y2, Double x3, Double y3)
            :
            base(PdfContentStreamOperatorType.CCurveTo)
        {
            // No validation is done; any Double, including NaN or infinity, is stored and later
            // written as is.
            controlX1 = x1;
            controlY1 = y1;
            controlX2 = x2;
            controlY2 = y2;
            targetX = x3;
            targetY = y3;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the X coordinate of the first control point.
        /// </summary>
        public Double
        X1
        {
            get { return controlX1; }
            set { controlX1 = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate of the first control point.
        /// </summary>
        public Double
        Y1
        {
            get { return controlY1; }
            set { controlY1 = value; }
        }

        /// <summary>
        /// Gets or sets the X coordinate of the second control point.
        /// </summary>
        public Double
        X2
        {
            get { return controlX2; }
            set { controlX2 = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate of the second control point.
        /// </summary>
        public Double
        Y2
        {
            get { return controlY2; }
            set { controlY2 = value; }
        }

        /// <summary>
        /// Gets or sets the X coordinate of the target point.
        /// </summary>
        public Double
        X3
        {
            get { return targetX; }
            set { targetX = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate of the target point.
        /// </summary>
        public Double
        Y3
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
            // The order of the six values must stay x1 y1 x2 y2 x3 y3; swapping them moves the
            // control points or the end point of the curve.
            PdfTokenWriter.WriteNumbers(stream, controlX1, controlY1, controlX2, controlY2, targetX, targetY);

            base.Write(stream);
        }

        #endregion
    }
}
