using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF rectangle operator.
    /// </summary>
    public class PdfRectangleOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// X and Y are the corner the rectangle starts from; width and height may be negative and
        /// are not checked.
        /// </summary>
        private Double rectX;
        private Double rectY;
        private Double rectWidth;
        private Double rectHeight;

        #endregion

        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfRectangleOperator class.
        /// </summary>
        public 
        PdfRectangleOperator()
            :
            base(PdfContentStreamOperatorType.Rectangle)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfRectangleOperator class.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public 
        PdfRectangleOperator(Double x, Double y, Double width, Double height)
            :
            base(PdfContentStreamOperatorType.Rectangle)
        {
            // Assigned directly without checks, so zero or negative sizes are kept as given.
            rectX = x;
            rectY = y;
            rectWidth = width;
            rectHeight = height;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets the X coordinate of the target point.
        /// </summary>
        public Double
        X
        {
            get { return rectX; }
            set { rectX = value; }
        }

        /// <summary>
        /// Gets or sets the Y coordinate of the target point.
        /// </summary>
        public Double
        Y
        {
            get { return rectY; }
            set { rectY = value; }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public Double
        Width
        {
            get { return rectWidth; }
            set { rectWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public Double
        Height
        {
            get { return rectHeight; }
            set { rectHeight = value; }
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
            // The order must stay x y width height, for example "0 0 50 20 re" for a 50 by 20 box
            // at the origin.
            PdfTokenWriter.WriteNumbers(stream, rectX, rectY, rectWidth, rectHeight);

            base.Write(stream);
        }

        #endregion
    }
}
