using System;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF set character spacing operator.
    /// </summary>
    public class PdfSetCharacterSpacingOperator : PdfContentStreamOperator
    {
        #region Private Fields
        
        /// <summary>
        /// Spacing is in unscaled text space units and may be negative to tighten text; no range is
        /// enforced.
        /// </summary>
        private Double spacing;

        #endregion
        #region Constructors
            
        /// <summary>
        /// Create new instance of the PdfSetCharacterSpacingOperator class.
        /// </summary>
        public 
        PdfSetCharacterSpacingOperator()
            :
            base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
        }
            
        /// <summary>
        /// Create new instance of the PdfSetCharacterSpacingOperator class.
        /// </summary>
        /// <param name="characterSpacing">Character spacing.</param>
        public 
        PdfSetCharacterSpacingOperator(Double characterSpacing)
            :
            base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
            // Assigned directly; any Double, including negative values, is kept.
            spacing = characterSpacing;
        }

        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets character spacing.
        /// </summary>
        public Double
        CharacterSpacing
        {
            get { return spacing; }
            set { spacing = value; }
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
            // Writes the single operand before Tc, for example 0.5 gives "0.5 Tc".
            PdfTokenWriter.WriteNumbers(stream, spacing);

            base.Write(stream);
        }

        #endregion
    }
}
