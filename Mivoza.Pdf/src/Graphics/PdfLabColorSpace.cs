/*
 * Wraps a PDF Lab color space stored as a two-element COS array: a name followed by a parameter
 * dictionary. Its WhitePoint, BlackPoint and Range properties read and write entries of that
 * dictionary as double arrays, and they need element 1 to be a dictionary. Conversion takes L*a*b*
 * to XYZ through the CIE inverse function, then to RGB through a 3x3 matrix with per-channel
 * scaling, clamping to [0,1] and a square root. ConvertToRgb and ConvertToDevice repeat the same
 * math and differ only in output type.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    public class PdfLabColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Wraps an array already read from a document; its contents are not checked here.
        /// </summary>
        internal PdfLabColorSpace(PdfCosArray array) : base(array)
        {
            type = PdfColorSpaceType.Lab;
        }

        /// <summary>
        /// Builds the name and an empty dictionary and fills the white point, so every property has
        /// a dictionary at index 1 to work on.
        /// </summary>
        public PdfLabColorSpace() : base(new PdfCosArray())
        {
            AttachProject.Add(PdfNames.Lab);
            AttachProject.Add(new PdfCosDictionary());
            WhitePoint = new double[] { 0.9505, 1.0, 1.0890 };
            type = PdfColorSpaceType.Lab;
        }

        internal PdfCosArray AttachProject
        {
            // The `as` cast gives null when the underlying object is not an array.
            get { return CosColorSpace as PdfCosArray; }
        }

        public double[] WhitePoint
        {
            get
            {
                double[] value = null;
                // Returns null when the dictionary has no WhitePoint array.
                PdfCosArray components = (AttachProject[1] as PdfCosDictionary)[PdfNames.WhitePoint] as PdfCosArray;
                if (components != null)
                {
                    value = components.GetDoubleArray();
                }
                return value;
            }

            set
            {
                // Null is rejected as well, so the white point can be replaced but never cleared.
                if (value == null || value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
                }
                (AttachProject[1] as PdfCosDictionary)[PdfNames.WhitePoint] = new PdfCosArray(value);
            }
        }

        public double[] BlackPoint
        {
            get
            {
                double[] value = null;
                PdfCosArray components = (AttachProject[1] as PdfCosDictionary)[PdfNames.BlackPoint] as PdfCosArray;
                if (components != null)
                {
                    value = components.GetDoubleArray();
                }
                return value;
            }

            set
            {
                // Unlike WhitePoint, null is allowed here and assigns null to the entry.
                if ((value != null) && (value.Length != 3))
                {
                    throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
                }
                PdfCosDictionary dictionary = AttachProject[1] as PdfCosDictionary;
                if (value != null)
                {
                    dictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
                }
                else
                {
                    dictionary[PdfNames.BlackPoint] = null;
                }
            }
        }

        public double[] Range
        {
            get
            {
                double[] value = null;
                PdfCosArray components = (AttachProject[1] as PdfCosDictionary)[PdfNames.Range] as PdfCosArray;
                if (components != null)
                {
                    value = components.GetDoubleArray();
                }
                return value;
            }

            set
            {
                // Needs exactly four values; null is allowed and assigns null to the entry.
                if ((value != null) && (value.Length != 4))
                {
                    throw new ArgumentOutOfRangeException("Range", "Range array must have 4 elements.");
                }
                PdfCosDictionary dictionary = AttachProject[1] as PdfCosDictionary;
                if (value != null)
                {
                    dictionary[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    dictionary[PdfNames.Range] = null;
                }
            }
        }

        public override int ColorComponentCount
        {
            // Each color has three components, L, a and b, read in that order by both conversions
            // and by CreateColor.
            get { return 3; }
        }

        internal override PdfColorSpaceType DeviceType
        {
            // The conversions produce three RGB values, so device output has three components.
            get { return PdfColorSpaceType.Rgb; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            var l = color[colorOffset];
            var a = color[colorOffset + 1];
            var b = color[colorOffset + 2];

            // Example: L=100 with a=b=0 gives fy=fx=fz=1 and so x=y=z=1. With L=0, fy falls below
            // the breakpoint and y becomes 0, so black maps to zero.
            double fy = (l + 16) / 116;
            double fx = fy + a / 500;
            double fz = fy - b / 200;

            // Above the breakpoint the value is cubed. Below it a linear segment takes over,
            // reaching zero at 4/29.
            double x = fx >= 0.206896551724137931 ? fx * fx * fx :
                0.128418549346016650 * (fx - (4.0 / 29.0));
            double y = fy >= 0.206896551724137931 ? fy * fy * fy :
                0.128418549346016650 * (fy - (4.0 / 29.0));
            double z = fz >= 0.206896551724137931 ? fz * fz * fz :
                0.128418549346016650 * (fz - (4.0 / 29.0));

            // The per-channel factors bring white to 1. For x=y=z=1, red is 1.204782*0.830026,
            // green 0.948302*1.054520 and blue 0.908846*1.100300, each about 1.0.
            double red = (3.240449 * x + -1.537136 * y + -0.498531 * z) * 0.830026;
            double green = (-0.969265 * x + 1.876011 * y + 0.041556000709533691 * z) * 1.054520;
            double blue = (0.055643 * x + -0.204026 * y + 1.057229 * z) * 1.100300;

            // Each channel is clamped to [0,1] before the square root, and adding 0.5 rounds the
            // result. A value of 1.0 gives 255.5, which the cast truncates to 255.
            rgb[rgbOffset] = (byte)(Math.Sqrt(red < 0.0 ? 0.0 : red > 1.0 ? 1.0 : red) * 255.0 + 0.5);
            rgb[rgbOffset + 1] = (byte)(Math.Sqrt(green < 0.0 ? 0.0 : green > 1.0 ? 1.0 : green) * 255.0 + 0.5);
            rgb[rgbOffset + 2] = (byte)(Math.Sqrt(blue < 0.0 ? 0.0 : blue > 1.0 ? 1.0 : blue) * 255.0 + 0.5);
        }

        /// <summary>
        /// Uses the same math as ConvertToRgb, so a change to one must be made in the other. Output
        /// stays as doubles in [0,1].
        /// </summary>
        internal override void ConvertToDevice(double[] color, int colorOffset, double[] output, int outputOffset)
        {
            var l = color[colorOffset];
            var a = color[colorOffset + 1];
            var b = color[colorOffset + 2];

            double fy = (l + 16) / 116;
            double fx = fy + a / 500;
            double fz = fy - b / 200;

            double x = fx >= 0.206896551724137931 ? fx * fx * fx :
                0.128418549346016650 * (fx - (4.0 / 29.0));
            double y = fy >= 0.206896551724137931 ? fy * fy * fy :
                0.128418549346016650 * (fy - (4.0 / 29.0));
            double z = fz >= 0.206896551724137931 ? fz * fz * fz :
                0.128418549346016650 * (fz - (4.0 / 29.0));

            double red = (3.240449 * x + -1.537136 * y + -0.498531 * z) * 0.830026;
            double green = (-0.969265 * x + 1.876011 * y + 0.041556000709533691 * z) * 1.054520;
            double blue = (0.055643 * x + -0.204026 * y + 1.057229 * z) * 1.100300;

            output[outputOffset] = Math.Sqrt(red < 0.0 ? 0.0 : red > 1.0 ? 1.0 : red);
            output[outputOffset + 1] = Math.Sqrt(green < 0.0 ? 0.0 : green > 1.0 ? 1.0 : green);
            output[outputOffset + 2] = Math.Sqrt(blue < 0.0 ? 0.0 : blue > 1.0 ? 1.0 : blue);
        }

        internal override PdfColor CreateColor(double[] components)
        {
            // Reads only the first three entries, so components needs at least three.
            return new PdfLabColor(this) { L = components[0], A = components[1], B = components[2] };
        }
    }
}
