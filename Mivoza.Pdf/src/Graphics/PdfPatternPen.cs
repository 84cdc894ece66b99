using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a pen used to draw lines and curves using a pattern.
    /// </summary>
    public class PdfPatternPen : PdfPen
    {
        /// <summary>
        /// Paint color for uncolored patterns; null by default.
        /// </summary>
        PdfColor uncoloredPaintColor;

        /// <summary>
        /// Creates a new instance of the PdfPatternPen class with the specified pattern color and width.
        /// </summary>
        /// <param name="color">The pattern color of this PdfPatternPen.</param>
        /// <param name="width">The width, in default user units, of this PdfPatternPen.</param>
        public PdfPatternPen(PdfPatternColor color, double width) : base(color, width)
        {
        }

        /// <summary>
        /// Creates a new instance of the PdfPatternPen class from the specified pattern pen.
        /// </summary>
        /// <param name="pen">The PdfPatternPen from which to initialize this PdfPatternPen.</param>
        public PdfPatternPen(PdfPatternPen pen)
            : base(pen)
        {
            if (pen.uncoloredPaintColor != null)
            {
                this.uncoloredPaintColor = pen.uncoloredPaintColor.Copy();
            }
        }

        /// <summary>
        /// Gets or sets the pattern color of this pen.
        /// </summary>
        public override PdfColor Color
        {
            get { return this.color; }
            set 
            {
                // Overrides the base setter, which rejects pattern colors, so only PdfPatternColor
                // is accepted; the base constructor's assignment goes through this override.
                if (value == null)
                {
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");
                }
                if (!(value is PdfPatternColor))
                {
                    throw new ArgumentException("Only a pattern color can be used with a pattern pen.");
                }
                this.color = value;
            }
        }

        /// <summary>
        /// Gets or sets the color for drawing the pattern. Only use for uncoloured patterns.
        /// </summary>
        public PdfColor UncoloredPatternPaintColor
        {
            get { return uncoloredPaintColor; }
            set
            {
                // Null is allowed; it clears the paint color.
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                }
                this.uncoloredPaintColor = value;
            }
        }
    }
}
