using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a colored pattern whose content stream specifies the colors of the graphical elements in the pattern cell.
    /// </summary>
    /// <remarks>The color is specified with {color}.Color properties on the <see cref="Mivoza.Pdf.Graphics.PdfGraphics"/>. For example, color is made up of the <see cref="Mivoza.Pdf.Graphics.PdfGraphics.Fill"/> and <see cref="Mivoza.Pdf.Graphics.PdfGraphics.Stroke"/> colors.</remarks>
    public class PdfColoredTilingPattern : PdfTilingPattern
    {
        #region PdfColoredTilingPattern()

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfColoredTilingPattern"/> class.
        /// </summary>
        /// <param name="width">The width of the pattern cell.</param>
        /// <param name="height">The height of the pattern cell.</param>
        public PdfColoredTilingPattern(double width, double height)
            : base(width, height)
        {
            // Paint type 1 means the cell content sets its own colours.
            patternContainer.ContentStreamContainer[PdfNames.PaintType] = new PdfCosNumber(1);
        }

        #endregion
    }
}
