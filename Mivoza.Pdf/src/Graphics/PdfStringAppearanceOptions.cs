namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Container for string drawing related objects.
    /// </summary>
    public class PdfStringAppearanceOptions
    {
        PdfFont font;
        PdfPen pen;
        PdfBrush brush;

        /// <summary>
        /// Initializes a new instance of the PdfStringAppearanceOptions class.
        /// </summary>
        public PdfStringAppearanceOptions()
        {
            this.font = null;
            this.pen = null;
            // Default fill is black RGB; font and pen start null.
            this.brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
        }

        /// <summary>
        /// Initializes a new instance of the PdfStringAppearanceOptions class
        /// </summary>
        /// <param name="font">The font used for writing character strings.</param>
        /// <param name="pen">The pen used for stroking character glyphs.</param>
        /// <param name="brush">The brush used for filling character glyphs.</param>
        public PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)
        {
            // Values are stored as given; null is allowed for any of them.
            this.font = font;
            this.pen = pen;
            this.brush = brush;
        }

        /// <summary>
        /// Gets or sets font used for writing character strings.
        /// </summary>
        public PdfFont Font
        {
            get { return this.font; }
            set { this.font = value; }
        }

        /// <summary>
        /// Gets or sets pen used for stroke character glyphs.
        /// </summary>
        public PdfPen Pen
        {
            get { return this.pen; }
            set { this.pen = value; }
        }

        /// <summary>
        /// Gets or sets brush used for fill character glyphs.
        /// </summary>
        public PdfBrush Brush
        {
            get { return this.brush; }
            set { this.brush = value; }
        }
    }
}
