using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a RGB color space.
    /// </summary>
    public class PdfRgbColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Initializes a new instance of PdfRgbColorSpace class.
        /// </summary>
        public PdfRgbColorSpace()
            : base(Core.PdfNames.DeviceRGB)
        {
            // Marks the type, so code that branches on it treats this space as RGB.
            this.type = PdfColorSpaceType.Rgb;
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current PdfRgbColorSpace.
        /// </summary>
        public override bool Equals(object obj)
        {
            // All RGB color spaces are interchangeable, so any instance is equal to any other.
            return obj is PdfRgbColorSpace;
        }

        /// <summary>
        /// Gets the HashCode of this PdfRgbColorSpace instance.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The name written for this color space is fixed, because it has no parameters.
        /// </summary>
        internal override string Name
        {
            get
            {
                return "/DeviceRGB";
            }
        }

        /// <summary>
        /// Gets value that represent how much color components this color space has.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                return 3;
            }
        }

        internal override PdfColorSpaceType DeviceType
        {
            get
            {
                return PdfColorSpaceType.Rgb;
            }
        }

        /// <summary>
        /// Converts colors from its color space to RGB color space.
        /// </summary>
        /// <param name="color">Array of color ccomponents values.</param>
        /// <param name="colorOffset">An offset component in color component array.</param>
        /// <param name="rgb">Array to store converted RGB color.</param>
        /// <param name="rgbOffset">An offset component in RGB array.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Components above 1.0 are clamped so that scaling by 255 cannot exceed the byte
            // range. For example, 1.2 becomes 1.0, which gives 255.
            if (color[colorOffset] > 1.0)
            {
                color[colorOffset] = 1.0;
            }
            if (color[colorOffset + 1] > 1.0)
            {
                color[colorOffset + 1] = 1.0;
            }
            if (color[colorOffset + 2] > 1.0)
            {
                color[colorOffset + 2] = 1.0;
            }
            // Adding 0.5 before the truncating cast rounds to the nearest byte. For example, 0.5 *
            // 255 = 127.5, plus 0.5 is 128.0, which gives 128.
            rgb[rgbOffset] = (byte)(color[colorOffset] * 255.0 + 0.5);
            rgb[rgbOffset + 1] = (byte)(color[colorOffset + 1] * 255.0 + 0.5);
            rgb[rgbOffset + 2] = (byte)(color[colorOffset + 2] * 255.0 + 0.5);
        }

        /// <summary>
        /// RGB components are already in the output form, so the three values are copied unchanged.
        /// </summary>
        internal override void ConvertToDevice(double[] color, int colorOffset, double[] deviceColor, int deviceOffset)
        {
            deviceColor[deviceOffset] = color[colorOffset];
            deviceColor[deviceOffset + 1] = color[colorOffset + 1];
            deviceColor[deviceOffset + 2] = color[colorOffset + 2];
        }

        internal override PdfColor CreateColor(double[] components)
        {
            // Input that is null or does not have exactly three values gives the default color
            // with all components 0, instead of throwing.
            if (components == null || components.Length != 3)
            {
                return new PdfRgbColor();
            }
            return new PdfRgbColor((byte)(components[0] * 255.0 + 0.5), (byte)(components[1] * 255.0 + 0.5), (byte)(components[2] * 255.0 + 0.5));
        }
    }
}
