/*
 * Models a PDF Separation color space as a COS array that is read and written in place: element 1
 * holds the colorant name, element 2 the alternate color space and element 3 the tint transform
 * function. A color here is a single tint. The function turns that tint into components of the
 * alternate space, and the alternate space then converts them to RGB or device values. RGB results
 * are cached per tint value for the life of the instance. The parameterless constructor builds a
 * default array with an All colorant, a CMYK alternate and a PostScript function that copies the
 * tint into four outputs.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a separation color space.
    /// </summary>
    public class PdfSeparationColorSpace : PdfColorSpace
    {
        PdfFunction function;
        PdfColorSpace alternateColorSpace;
        /// <summary>
        /// Maps an exact tint value to its three RGB bytes, so repeated tints skip the function
        /// call; entries are only added, never removed.
        /// </summary>
        System.Collections.Generic.Dictionary<double, byte[]> colors;

        /// <summary>
        /// Wraps an existing array. Element 3 becomes the function only when it is a dictionary;
        /// otherwise the function stays null.
        /// </summary>
        internal PdfSeparationColorSpace(PdfCosArray pdfCosArray)
            : base(pdfCosArray)
        {
            var pdfCosColorSpace = this.PdfCosArray.GetElement(2);
            this.alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(pdfCosColorSpace);
            var functionCosDictionary = this.PdfCosArray[3] as PdfCosDictionary;
            if (functionCosDictionary != null)
            {
                this.function = PdfFunction.CreateFromCosFunction(functionCosDictionary);
            }
            this.type = PdfColorSpaceType.Separation;
            // Separation colors are set with the general SCN and scn operators rather than
            // operators tied to a device space.
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
            colors = new System.Collections.Generic.Dictionary<double, byte[]>();
        }

        /// <summary>
        /// Initializes a new instance of PdfSeparationColorSpace class.
        /// </summary>
        public PdfSeparationColorSpace()
            : base(new PdfCosArray())
        {
            // The order of these Add calls fixes the element indexes 0 to 3 that the properties
            // below rely on.
            PdfCosArray.Add(PdfNames.Separation);
            PdfCosArray.Add(PdfNames.All);
            alternateColorSpace = new PdfCmykColorSpace();
            PdfCosArray.Add(alternateColorSpace.CosColorSpace);
            // "{dup dup dup}" leaves four copies of the input tint on the stack, which matches the
            // four output ranges and the CMYK alternate. For example, tint 0.4 gives C=M=Y=K=0.4.
            function = new PdfPostScriptFunction
            {
                Domain = new double[] { 0, 1 },
                Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 }
            };
            ((PdfPostScriptFunction)function).PostScript = SingleByteEncoding.Shared.Encode("{dup dup dup}");
            PdfCosArray.Add(function.CosDictionary);
            this.type = PdfColorSpaceType.Separation;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
            colors = new System.Collections.Generic.Dictionary<double, byte[]>();
        }

        internal PdfCosArray PdfCosArray
        {
            get
            {
                // Null when the underlying COS object is not an array.
                return this.CosColorSpace as PdfCosArray;
            }
        }

        /// <summary>
        /// Gets or sets the tint transform function.
        /// </summary>
        public PdfFunction TintTransform
        {
            get
            {
                return this.function;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("TintTransform", "TintTransform cannot be null");
                }
                this.function = value;
                // Element 3 is replaced as well, so the written array matches the new function.
                this.PdfCosArray[3] = this.function.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets the name of a colorant.
        /// </summary>
        public string Colorant
        {
            get
            {
                // The name is stored with a leading slash, which Substring(1) removes before
                // unescaping; for example, "/All" gives "All".
                return PdfSyntaxHelper.UnescapeName(this.PdfCosArray.GetElementAsString(1).Substring(1));
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    throw new System.ArgumentNullException("Colorant", "Colorant cannot be null or empty.");
                }
                // The slash is added back after escaping, so the getter can round-trip the value.
                this.PdfCosArray[1] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(value));
            }
        }

        /// <summary>
        /// Gets or sets the alternate color space.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return this.alternateColorSpace;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
                }
                this.alternateColorSpace = value;
                this.PdfCosArray[2] = this.alternateColorSpace.CosColorSpace;
            }
        }

        /// <summary>
        /// Gets value that represent how much color components this color space has.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                return 1;
            }
        }

        internal override PdfColorSpaceType DeviceType
        {
            get
            {
                // Reports the device type of the alternate space, for example CMYK when the
                // default constructor was used.
                return this.alternateColorSpace.DeviceType;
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
            // The cache key is the element at the offset, which is the tint.
            if (colors.ContainsKey(color[colorOffset]))
            {
                // On a cache hit, the three stored bytes are copied into the caller's array and
                // the function is not evaluated.
                var cachedColor = colors[color[colorOffset]];
                rgb[rgbOffset] = cachedColor[0];
                rgb[rgbOffset + 1] = cachedColor[1];
                rgb[rgbOffset + 2] = cachedColor[2];
                return;
            }
            var currentColor = new byte[3];
            // The tint is passed as a one-element input. The output must have as many components
            // as the alternate space expects.
            double[] newColor = this.function.Calculate(new double[] { color[colorOffset] });
            this.alternateColorSpace.ConvertToRgb(newColor, 0, rgb, rgbOffset);
            currentColor[0] = rgb[rgbOffset];
            currentColor[1] = rgb[rgbOffset + 1];
            currentColor[2] = rgb[rgbOffset + 2];
            // A separate array is cached because rgb belongs to the caller and may be reused.
            colors[color[colorOffset]] = currentColor;
        }

        internal override void ConvertToDevice(double[] color, int colorOffset, double[] deviceColor, int deviceOffset)
        {
            double[] newColor = this.function.Calculate(new double[] { color[colorOffset] });
            this.alternateColorSpace.ConvertToDevice(newColor, 0, deviceColor, deviceOffset);
        }

        internal override PdfColor CreateColor(double[] components)
        {
            // components must have at least one element. The Tint setter clamps components[0] into
            // the range 0 to 1.
            return new PdfSeparationColor(this) { Tint = components[0] };
        }
    }
}
