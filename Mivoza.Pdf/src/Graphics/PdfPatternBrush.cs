using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a brush used to fill a path with a pattern.
    /// </summary>
    public class PdfPatternBrush : PdfBrush
    {
        /// <summary>
        /// Used only for uncolored patterns; null by default.
        /// </summary>
        PdfColor paintModel;

        /// <summary>
        /// Initializes a new instance of the PdfPatternBrush class with the specified PdfPatternColor.
        /// </summary>
        /// <param name="color">The color of the brush.</param>
        public PdfPatternBrush(PdfPatternColor color) : base(color)
        {
        }

        /// <summary>
        /// Gets or sets the color of the brush.
        /// </summary>
        public override PdfColor Color
        {
            get { return this.color; }
            set 
            { 
                // Blocks null and any non-pattern color; the base PdfBrush setter is not called.
                if(value == null)
                {
                    throw new ArgumentNullException("Color", "Pattern color cannot be null.");
                }
                if(!(value is PdfPatternColor))
                {
                    throw new ArgumentException("Only a pattern color can be used with a pattern brush.");
                }
                this.color = value;
            }
        }

        /// <summary>
        /// Gets or sets the color for drawing the pattern. Only use for uncoloured patterns.
        /// </summary>
        public PdfColor UncoloredPatternPaintColor
        {
            get { return paintModel; }
            set
            {
                // Null is allowed here, unlike Color.
                if(value is PdfPatternColor)
                {
                    throw new ArgumentException("The paint color for an uncolored pattern cannot be another pattern color.");
                }
                this.paintModel = value;
            }
        }
    }
}
