using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the CalRGB color.
    /// </summary>
    public class PdfCalRgbColor : PdfColor
    {
        private double _red, _green, _blue;

        /// <summary>
        /// Initializes a new instance of the PdfCalRgbColor class and specifies the PdfCalRgbColorSpace.
        /// </summary>
        /// <param name="colorSpace">Color space.</param>
        public PdfCalRgbColor(PdfCalRgbColorSpace colorSpace)
            : base(colorSpace)
        {
        }


        /// <summary>
        /// Gets or sets the red color value.  The values must be in the range 0 to 1 (0 to 255).
        /// </summary>
        public double Red
        {
            get
            {
                return _red;
            }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Red", "Red cannot be less than 0 or greater than 1");
                }

                _red = value;
            }
        }

        /// <summary>
        /// Gets or sets the green color value.  The values must be in the range 0 to 1 (0 to 255).
        /// </summary>
        public double Green
        {
            get
            {
                return _green;
            }

            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Green", "Green cannot be less than 0 or greater than 1");
                }

                _green = value;
            }
        }

        /// <summary>
        /// Gets or sets the blue color value.  The values must be in the range 0 to 1 (0 to 255).
        /// </summary>
        public double Blue
        {
            get
            {
                return _blue;
            }
            set
            {
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException("Blue", "Blue cannot be less than 0 or greater than 1");
                }

                _blue = value;
            }
        }

        public override bool Equals(object obj)
        {
            var color = obj as PdfCalRgbColor;

            if (color == null)
            {
                return false;
            }

            if (!ColorSpace.Equals(color.ColorSpace))
            {
                return false;
            }

            // Exact floating-point comparison of all three channels, after the color spaces match.
            return color.Red == Red && color.Green == Green && color.Blue == Blue;
        }

        public override int GetHashCode()
        {
            // The weighted sum can collide for different colors, but equal colors always produce
            // the same hash.
            return (_red * 100 + _green * 10 + _blue).GetHashCode();
        }

        public override PdfColor Copy()
        {
            // Copy goes through the setters, so the range checks run again on copied values.
            return new PdfCalRgbColor(ColorSpace as PdfCalRgbColorSpace) { Red = Red, Green = Green, Blue = Blue };
        }

        internal override int WriteComponents(double[] componentValues, int componentOffset)
        {
            componentValues[componentOffset] = _red;
            componentValues[componentOffset + 1] = _green;
            componentValues[componentOffset + 2] = _blue;

            // Writes three consecutive components and returns 3, so the caller must provide space
            // at componentOffset + 2.
            return 3;
        }
    }
}
