namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an object used to draw lines and curves.
    /// </summary>
    public class PdfPen
    {
        /// <summary>
        /// Creates a new instance of the PdfPen class with the specified pattern color and width.
        /// </summary>
        /// <param name="color">The color of this PdfPen.</param>
        /// <param name="width">The width, in default user units, of this PdfPen.</param>
        public PdfPen(PdfColor color, double width)
        {
            // Goes through the virtual setter, so a derived class's check applies here.
            this.Color = color;
            this.Width = width;
            this.LineJoin = PdfLineJoin.Miter;
            this.LineCap = PdfLineCap.Flat;
            this.DashOffset = 0;
            this.DashPattern = null;
        }

        /// <summary>
        /// Creates a new instance of the PdfPen class with a default RGB color and a width of 1.
        /// </summary>
        public PdfPen() : this(new PdfRgbColor(), 1)
        {
        }

        /// <summary>
        /// Createa a new instance of the PdfPen class from the specified pen.
        /// </summary>
        /// <param name="pen">The PdfPen from which to initialize this PdfPen.</param>
        public PdfPen(PdfPen pen)
        {
            // Color and dash array are copied so the new pen shares no mutable state with the
            // source.
            if (pen == null) 
            {
                throw new System.ArgumentNullException("pen");
            }
            // A plain pen cannot be made from a pattern pen; only the PdfPatternPen copy
            // constructor copies one.
            if (pen is PdfPatternPen && !(this is PdfPatternPen)) 
            {
                throw new System.ArgumentException("A pen cannot created from a pattern pen.");
            }
            if (pen.Color != null)
            {
                this.color = pen.Color.Copy();
            }
            this.width = pen.Width;
            this.lineJoin = pen.LineJoin;
            this.lineCap = pen.LineCap;
            if (pen.DashPattern != null)
            {
                // Cloned so later edits to the source array do not affect this pen.
                this.dashPattern = (double[])pen.DashPattern.Clone();
            }
            this.dashOffset = pen.DashOffset;
        }

        protected PdfColor color;
        /// <summary>
        /// Gets or sets the color of this PdfPen.
        /// </summary>
        public virtual PdfColor Color
        {
            get { return this.color; }
            set 
            {
                // Null is allowed here; only pattern colors are rejected.
                if (value is PdfPatternColor)
                {
                    throw new System.ArgumentException("A pattern color can be used only with a pattern pen.");
                }
                this.color = value; 
            }
        }

        double width;
        /// <summary>
        /// Gets or sets the width of this PdfPen.
        /// </summary>
        public double Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        PdfLineJoin lineJoin;
        /// <summary>
        /// Gets or sets the PdfLineJoin that is used at the joins between straight line segments and curve segments.
        /// </summary>
        public PdfLineJoin LineJoin
        {
            get { return this.lineJoin; }
            set { this.lineJoin = value; }
        }

        PdfLineCap lineCap;
        /// <summary>
        /// Gets or sets the type of end points at the beginning and end of a line.
        /// </summary>
        public PdfLineCap LineCap
        {
            get { return this.lineCap; }
            set { this.lineCap = value; }
        }

        double dashOffset;
        /// <summary>
        /// Gets or sets the offset of the start of the PdfPen.DashPattern.
        /// </summary>
        public double DashOffset
        {
            get { return this.dashOffset; }
            set { this.dashOffset = value; }
        }

        double[] dashPattern;
        /// <summary>
        /// Gets or sets the user-defined dash pattern of the PdfPen.
        /// </summary>
        public double[] DashPattern
        {
            get { return this.dashPattern; }
            set 
            {
                this.dashPattern = value;
                // Clearing the dash pattern also resets the offset to 0, so set DashPattern before
                // DashOffset.
                if (this.dashPattern == null)
                {
                    this.dashOffset = 0;
                }
            }
        }
    }
}
