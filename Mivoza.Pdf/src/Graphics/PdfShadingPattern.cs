using System; using System.Linq;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a shading pattern.
    /// </summary>
    public class PdfShadingPattern : PdfPattern
    {
        #region PdfShadingPattern()

        private PdfCosDictionaryContainer patternContent;
        private PdfShading shading;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfShadingPattern"/> class.
        /// </summary>
        public PdfShadingPattern()
        {
            this.patternContent = new PdfCosDictionaryContainer();
            this.patternContent[PdfNames.Type] = PdfNames.Pattern;
            // PatternType 2 marks a shading pattern, with no content stream of its own.
            this.patternContent[PdfNames.PatternType] = new PdfCosNumber(2);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfShadingPattern"/> class with the speicified shading.
        /// </summary>
        /// <param name="shading">The shading.</param>
        public PdfShadingPattern(PdfShading shading)
            : this()
        {
            this.Shading = shading;
        }

        #endregion

        #region PatternContent

        internal override PdfCosDictionaryContainer PatternContent
        {
            get
            {
                return patternContent;
            }
        }

        #endregion

        #region Shading

        /// <summary>
        /// Gets or sets the shading to use for the pattern.
        /// </summary>
        public PdfShading Shading
        {
            get
            {
                return shading;
            }
            set
            {
                shading = value;

                if (shading != null)
                {
                    // The shading's dictionary is stored directly, so the pattern dictionary
                    // always follows the Shading property.
                    this.patternContent[PdfNames.Shading] = shading.CosDictionary;
                }
                else
                {
                    this.patternContent[PdfNames.Shading] = null;
                }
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

                PdfCosArray cosArray = this.patternContent[PdfNames.Matrix] as PdfCosArray;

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
                    // The matrix is written in the order a, b, c, d, e, f; setting null writes
                    // null under Matrix.
                    array = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
                }

                this.patternContent[PdfNames.Matrix] = array; 
            }
        }

        #endregion
    }
}
