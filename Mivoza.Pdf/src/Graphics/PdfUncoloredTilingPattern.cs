using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an uncoloured pattern whose content stream does not specify the colour of the graphical elements in the pattern cell.
    /// </summary>
    /// <remarks>Instead, colours are specified when the pattern is used. The pattern's content stream inherits the colour of the context in which the pattern was used and may not change its colour.</remarks>
    public class PdfUncoloredTilingPattern : PdfTilingPattern
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfUncoloredTilingPattern"/> class.
        /// </summary>
        /// <param name="width">The width of the pattern cell.</param>
        /// <param name="height">The height of the pattern cell.</param>
        public PdfUncoloredTilingPattern(double width, double height)
            : base(width, height)
        {
            // Paint type 2 means the colour is supplied where the pattern is used, not by the cell
            // content.
            PatternContainer.ContentStreamContainer[PdfNames.PaintType] = new PdfCosNumber(2);
        }
    }
}
