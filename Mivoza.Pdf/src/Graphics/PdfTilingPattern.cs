using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the base class for tiling patterns.
    /// </summary>
    public abstract class PdfTilingPattern : PdfPattern
    {
        #region PdfTilingPattern()

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfTilingPattern"/> class.
        /// </summary>
        /// <param name="width">The width of the pattern cell.</param>
        /// <param name="height">The height of the pattern cell.</param>
        public PdfTilingPattern(double width, double height)
        {
            // The cell is a form object changed into a pattern: Subtype is cleared, and the steps
            // default to the cell size, so the tiles touch without gaps.
            patternContainer = new PdfFormXObject(width, height);
            patternContainer.ContentStreamContainer[PdfNames.Type] = PdfNames.Pattern;
            patternContainer.ContentStreamContainer[PdfNames.Subtype] = null;
            patternContainer.ContentStreamContainer[PdfNames.PatternType] = new PdfCosNumber(1);
            patternContainer.ContentStreamContainer[PdfNames.TilingType] = new PdfCosNumber(1);
            patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(width);
            patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(height);
        }

        #endregion

        #region PatternContainer

        protected PdfFormXObject patternContainer;

        /// <summary>
        /// Gets or sets the form object container for the pattern.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfFormXObject PatternContainer
        {
            get
            {
                return patternContainer;
            }
            set
            {
                // Replacing the container also replaces the dictionary that PatternContent, the steps
                // and the Matrix use, so earlier settings on the old container are lost.
                patternContainer = value;
            }
        }

        #endregion

        #region PatternContent

        internal override PdfCosDictionaryContainer PatternContent
        {
            get
            {
                return patternContainer.ContentStreamContainer;
            }
        }

        #endregion

        #region Graphics

        /// <summary>
        /// Gets the graphics object representing the pattern.
        /// </summary>
        public PdfGraphics Graphics
        {
            get
            {
                return patternContainer.Graphics;
            }
        }

        #endregion
        #region Width, Height

        /// <summary>
        /// Gets the width of the pattern cell.
        /// </summary>
        public double Width
        {
            get
            {
                return patternContainer.Width;
            }
        }

        /// <summary>
        /// Gets the height of the pattern cell.
        /// </summary>
        public double Height
        {
            get
            {
                return patternContainer.Height;
            }
        }

        #endregion

        #region XStep

        /// <summary>
        /// Gets or sets the horizontal spacing between pattern cells, measured in the pattern coordinate system. 
        /// </summary>
        public double XStep
        {
            get
            {
                // A missing XStep reads as 0.
                return patternContainer.ContentStreamContainer.GetNumber("/XStep", 0);
            }
            set
            {
                patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(value);
            }
        }

        #endregion
        #region YStep

        /// <summary>
        /// Gets or sets the vertical spacing between pattern cells, measured in the pattern coordinate system.
        /// </summary>
        public double YStep
        {
            get
            {
                // A missing YStep reads as 0.
                return patternContainer.ContentStreamContainer.GetNumber("/YStep", 0);
            }
            set
            {
                patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(value);
            }
        }

        #endregion

        #region Matrix

        /// <summary>
        /// Gets or sets the pattern's transformation matrix. This property cannot be changed after the pattern is added to document.
        /// </summary>
        public PdfMatrix Matrix
        {
            get
            {
                PdfMatrix matrix = null;
                PdfCosArray cosArray = patternContainer.ContentStreamContainer[PdfNames.Matrix] as PdfCosArray;

                if (cosArray != null)
                {
                    matrix = new PdfMatrix(cosArray.GetDoubleArray()); 
                }

                return matrix;
            }

            set
            {
                PdfCosArray array = null;

                if (value != null)
                {
                    array = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
                }

                patternContainer.ContentStreamContainer[PdfNames.Matrix] = array; 
            }
        }

        #endregion
    }
}
