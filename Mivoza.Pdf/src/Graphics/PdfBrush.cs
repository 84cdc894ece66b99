using System; using System.Linq;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the base class for brushes.
    /// </summary>
    public class PdfBrush
    {
        #region Fields

        protected PdfColor color;

        #endregion

        #region PdfBrush()

        /// <summary>
        /// The default brush is black RGB.
        /// </summary>
        public PdfBrush()
            : this(color: new PdfRgbColor(0, 0, 0))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfBrush"/> class with the specified color.
        /// </summary>
        /// <param name="color">A <see cref="Mivoza.Pdf.Graphics.PdfColor"/> object that represents the color of this brush.</param>
        public PdfBrush(PdfColor color)
        {
            this.Color = color;
        }

        #endregion

        #region Color

        /// <summary>
        /// Gets or sets the <see cref="Mivoza.Pdf.Graphics.PdfColor"/> of this brush.
        /// </summary>
        public virtual PdfColor Color
        {
            get
            {
                return color;
            }
            set
            {
                // Pattern colours are refused here; the check runs in the constructor too, so a
                // plain brush never holds one.
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("A pattern color can be used only with a pattern brush.");
                }

                color = value;
            }
        }

        #endregion
    }
}
