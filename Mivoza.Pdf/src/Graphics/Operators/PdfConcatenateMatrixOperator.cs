using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF concatenate matrix with current transformation matrix operator.
    /// </summary>
    public class PdfConcatenateMatrixOperator : PdfContentStreamOperator
    {
        #region Private Fields

        /// <summary>
        /// These hold the six matrix entries a b c d e f of the cm operator, under descriptive
        /// names.
        /// </summary>
        private Double scaleX;
        private Double rotateSkewY;
        private Double rotateSkewX;
        private Double scaleY;
        private Double offsetX;
        private Double offsetY;

        #endregion

        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfConcatenateMatrixOperator class.
        /// </summary>
        public 
        PdfConcatenateMatrixOperator()
            :
            base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfConcatenateMatrixOperator class.
        /// </summary>
        /// <param name="m11">M11 value defines ScaleX component.</param>
        /// <param name="m12">M12 value defines RotateSkewY component.</param>
        /// <param name="m21">M21 value defines RotateSkewX component.</param>
        /// <param name="m22">M22 value defines ScaleY component.</param>
        /// <param name="dx">DX value defines OffsetX component.</param>
        /// <param name="dy">DY value defines OffsetY component.</param>
        public 
        PdfConcatenateMatrixOperator(Double m11, Double m12, Double m21, Double m22, Double dx, Double dy)
            :
            base(PdfContentStreamOperatorType.ConcatenateMatrix)
        {
            // The parameters map by position: m11 to a, m12 to b, m21 to c, m22 to d, dx to e, dy
            // to f.
            scaleX = m11;
            rotateSkewY = m12;
            rotateSkewX = m21;
            scaleY = m22;
            offsetX = dx;
            offsetY = dy;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets ScaleX component.
        /// </summary>
        public Double
        M11
        {
            get { return scaleX; }
            set { scaleX = value; }
        }

        /// <summary>
        /// Gets or sets RotateSkewY component.
        /// </summary>
        public Double
        M12
        {
            get { return rotateSkewY; }
            set { rotateSkewY = value; }
        }

        /// <summary>
        /// Gets or sets RotateSkewX component.
        /// </summary>
        public Double
        M21
        {
            get { return rotateSkewX; }
            set { rotateSkewX = value; }
        }

        /// <summary>
        /// Gets or sets ScaleY component.
        /// </summary>
        public Double
        M22
        {
            get { return scaleY; }
            set { scaleY = value; }
        }

        /// <summary>
        /// Gets or sets OffsetX component.
        /// </summary>
        public Double
        DX
        {
            get { return offsetX; }
            set { offsetX = value; }
        }

        /// <summary>
        /// Gets or sets OffsetY component.
        /// </summary>
        public Double
        DY
        {
            get { return offsetY; }
            set { offsetY = value; }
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
            // The written order must be M11 M12 M21 M22 DX DY; for a pure translate by 10, 20 this
            // writes "1 0 0 1 10 20 cm".
            PdfTokenWriter.WriteNumbers(stream, scaleX, rotateSkewY, rotateSkewX, scaleY, offsetX, offsetY);

            base.Write(stream);
        }

        #endregion
    }
}
