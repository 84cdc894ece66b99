namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a color of separation color space.
    /// </summary>
    public class PdfSeparationColor : PdfColor
    {
        /// <summary>
        /// A new color starts at full tint.
        /// </summary>
        private double tint = 1.0;

        /// <summary>
        /// Initializes a new instance of PdfSeparationColor class.
        /// </summary>
        /// <param name="colorSpace">Instance of PdfSeparationColorSpace class.</param>
        public PdfSeparationColor(PdfSeparationColorSpace colorSpace)
            : base(colorSpace)
        {

        }

        ///<summary>
        ///Gets or sets color tint. Value range is from 0 to 1.0.
        ///</summary>
        public double Tint
        {
            get
            {
                return this.tint;
            }
            set
            {
                // The value is clamped into 0.0-1.0 rather than rejected. For example, setting 1.5
                // stores 1.0 and setting -0.2 stores 0.0.
                this.tint = value;
                if (this.tint < 0.0)
                {
                    this.tint = 0.0;
                }
                if (this.tint > 1.0)
                {
                    this.tint = 1.0;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current PdfSeparatioColor.
        /// </summary>
        /// <param name="obj">Object to compare with current PdfSeparatioColor.</param>
        public override bool Equals(object obj)
        {
            var color = obj as PdfSeparationColor;
            if (color == null)
            {
                return false;
            }
            // Colors match only when they share the same color space instance. Two spaces with
            // identical content are still treated as different.
            if (!object.ReferenceEquals(this.ColorSpace, color.ColorSpace))
            {
                return false;
            }
            return color.Tint == this.Tint;
        }

        /// <summary>
        /// Gets the HashCode of this PdfSeparationColor instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Only the tint is hashed. This is consistent with Equals, because equal colors always
            // have equal tints.
            return this.tint.GetHashCode();
        }

        /// <summary>
        /// A separation color has a single component, the tint, so one slot is written and 1 is
        /// returned.
        /// </summary>
        internal override int WriteComponents(double[] buffer, int offset)
        {
            buffer[offset] = this.tint;
            return 1;
        }

        /// <summary>
        /// Initializes a new instance of PdfSeparationColor class with the same color component values as current instance.
        /// </summary>
        public override PdfColor Copy()
        {
            // The tint is copied, but the color space instance is shared, so the copy stays equal
            // to the original under Equals.
            return new PdfSeparationColor(this.ColorSpace as PdfSeparationColorSpace) { Tint = this.Tint };
        }
    }
}
