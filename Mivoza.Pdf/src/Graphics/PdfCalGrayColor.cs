using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the CalGray color.
    /// </summary>
    public class PdfCalGrayColor : PdfColor
    {
        private double _gray;

        /// <summary>
        /// Initializes new instance of the PdfCalGrayColor class with specified PdfCalGrayColorSpace.
        /// </summary>
        /// <param name="colorSpace">Color space of this CalGray color instance.</param>
        public PdfCalGrayColor(PdfCalGrayColorSpace colorSpace)
            : base(colorSpace)
        {
        }

        /// <summary>
        /// Gets or sets the CalGray color value.  The values must be in the range 0 to 1 (0 to 255).
        /// </summary>
        public double Gray
        {
            get { return _gray; }
            set
            {
                if (value < 0 || value > 1)
                {
                    // The range is checked in the setter, so Copy and ProcessSymbol also throw for
                    // values outside 0 to 1.
                    throw new ArgumentOutOfRangeException("Gray", "Gray cannot be less than 0 or greater than 1");
                }

                _gray = value;
            }
        }

        public override bool Equals(object obj)
        {
            var color = obj as PdfCalGrayColor;

            if (color == null)
            {
                return false;
            }

            if (!ColorSpace.Equals(color.ColorSpace))
            {
                return false;
            }

            // Exact floating-point equality is used, so values that differ only by rounding are
            // not equal.
            return color.Gray == Gray;
        }

        public override int GetHashCode()
        {
            // The hash uses only the gray value, which is consistent with Equals because equal
            // colors share the same gray.
            return _gray.GetHashCode();
        }

        public override PdfColor Copy()
        {
            return new PdfCalGrayColor(ColorSpace as PdfCalGrayColorSpace) { Gray = Gray };
        }

        internal override int WriteComponents(double[] componentValues, int componentOffset)
        {
            componentValues[componentOffset] = _gray;

            // Writes one component and returns 1, the number of slots it used.
            return 1;
        }
    }
}
