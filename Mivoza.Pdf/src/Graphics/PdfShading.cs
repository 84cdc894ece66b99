/*
 * Wraps a PDF shading dictionary and exposes its color space and antialias flag as properties that
 * read from and write back to that dictionary. The static factory reads the ShadingType entry and
 * builds the matching subclass for types 1 to 3, or this base class for anything else.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the base class for pattern shadings.
    /// </summary>
    public class PdfShading
    {
        // private members
        private PdfCosDictionary _shadingCosDictionary;

        private PdfColorSpace _colorSpace;

        // ctor
        internal PdfShading()
        {
            _shadingCosDictionary = new PdfCosDictionaryContainer();

            // Assigning through the property rather than the field also writes the new color space
            // into the fresh dictionary.
            ColorSpace = new PdfRgbColorSpace();
        }

        internal PdfShading(PdfCosDictionary shadingCosDictionary)
        {
            _shadingCosDictionary = shadingCosDictionary;

            var cosShadingColorspace = shadingCosDictionary[PdfNames.ColorSpace];

            // When the dictionary has no ColorSpace entry, the field stays null and the getter
            // returns null; loading never adds the entry.
            if (cosShadingColorspace != null)
                _colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosShadingColorspace);
        }

        // internal properties
        internal PdfCosDictionary CosDictionary
        {
            get { return _shadingCosDictionary; }
        }

        /// <summary>
        /// Gets or sets the color space in which colors are expressed.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get { return _colorSpace; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("ColorSpace", "ColorSpace cannot be null.");

                _colorSpace = value;

                // Keeps the dictionary entry in step with the field, so later serialization sees
                // the new color space.
                _shadingCosDictionary["/ColorSpace"] = _colorSpace.CosColorSpace;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether antialiasing is to be applied to the pattern.
        /// </summary>
        public bool AntiAlias
        {
            // A missing AntiAlias key reads as false.
            get { return _shadingCosDictionary.GetKeyValueAsBoolean("/AntiAlias", false); }
            set { _shadingCosDictionary[PdfNames.AntiAlias] = new PdfCosBoolean(value); }
        }

        // internal methods
        internal static PdfShading CreateFromCosDictionary(PdfCosDictionary shadingCosDictionary)
        {
            PdfShading shading = null;

            // A missing ShadingType reads as 0, and the cast truncates, so 2.0 becomes 2.
            int shadingType = (int)shadingCosDictionary.GetKeyValueAsNumber(PdfNames.ShadingType, 0);

            switch (shadingType)
            {
                case 1:
                    shading = new PdfFunctionShading(shadingCosDictionary);
                    break;
                case 2:
                    shading = new PdfAxialShading(shadingCosDictionary);
                    break;
                case 3:
                    shading = new PdfRadialShading(shadingCosDictionary);
                    break;
                default:
                    // Any other value, such as 0 or 4, gives a plain shading with only color space
                    // and antialias handling.
                    shading = new PdfShading(shadingCosDictionary);
                    break;
            }

            return shading;
        }

        /// <summary>
        /// The base shading converts nothing.
        /// </summary>
        internal virtual void ConvertToGray()
        {
            // nothing to do here
        }
    }
}
