namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Stores an ordered pair of doubleeger coordinates, which specify a Height and Width.
    /// </summary>
    public class PdfSize
    {
        /// <summary>
        /// Neither value is checked; negative sizes are stored as given.
        /// </summary>
        double width;
        double height;

        /// <summary>
        /// Initializes a new instance of the PdfSize class.
        /// </summary>
        public PdfSize()
        {
            this.width = 0;
            this.height = 0;
        }

        /// <summary>
        /// Initializes a new instance of the PdfSize class with the specified width and height.
        /// </summary>
        /// <param name="width">The width of the size.</param>
        /// <param name="height">The height of the size.</param>
        public PdfSize(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Gets or sets the width of the PdfSize.
        /// </summary>
        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Gets or sets the height of the PdfSize.
        /// </summary>
        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Converts the width and height of the PdfSize to their equivalent string representations.
        /// </summary>
        public override string ToString()
        {
            // Uses the current culture, unlike PdfPoint.ToString, so the decimal separator can
            // vary.
            return string.Format("[{0:0.########}, {1:0.########}]", this.width, this.height);
        }
    }
}
