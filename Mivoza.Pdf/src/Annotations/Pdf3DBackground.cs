using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D artwork background.
    /// </summary>
    public class Pdf3DBackground
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DBackground"/> class.
        /// </summary>
        public Pdf3DBackground()
        {
            // A new background is created with the DeviceRGB colour space, Extend off, and a /C
            // array holding white (1, 1, 1).
            this.CosDictionary = new PdfCosDictionaryContainer();
            this.CosDictionary[PdfNames.Subtype] = PdfNames.SC;
            this.CosDictionary[PdfNames.Type] = PdfNames._3DBG;
            this.CosDictionary[PdfNames.CS] = PdfNames.DeviceRGB;
            this.CosDictionary[PdfNames.EA] = new PdfCosBoolean(false);
            var colorArray = new PdfCosArray(new double[] { 1, 1, 1 });
            this.CosDictionary[PdfNames.C] = colorArray;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DBackground"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DBackground(PdfCosDictionary dictionary)
        {
            this.CosDictionary = dictionary;
        }

        /// <summary>
        /// Gets or sets the background resource.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; set; }

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        public PdfRgbColor Color
        {
            // Returns a colour only when /C holds exactly three components. Any other length
            // returns null.
            get
            {
                PdfRgbColor color = null;
                var colorArray = this.CosDictionary[PdfNames.C] as PdfCosArray;
                if (colorArray != null)
                {
                    if (colorArray.Length == 3)
                    {
                        // Each component in 0..1 is scaled to a byte with rounding. For example,
                        // 0.5 × 255 + 0.5 = 128.0, which gives 128.
                        byte r = (byte)((colorArray.GetElementAsNumber(0) * 255.0) + 0.5);
                        byte g = (byte)((colorArray.GetElementAsNumber(1) * 255.0) + 0.5);
                        byte b = (byte)((colorArray.GetElementAsNumber(2) * 255.0) + 0.5);
                        color = new PdfRgbColor(r, g, b);
                    }
                }

                return color;
            }

            // Writes three components in 0..1, for example 255 becomes 1.0. Assigning null clears
            // /C.
            set
            {
                if (value != null)
                {
                    var colorArray = new PdfCosArray();
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));
                    this.CosDictionary[PdfNames.C] = colorArray;
                }
                else
                {
                    this.CosDictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the <see cref="Color"/> is extended to the 3D artwork view port background, otherwise only the 3D artwork rectangle is filled.
        /// </summary>
        public bool Extend
        {
            // Reads false when /EA is absent.
            get => this.CosDictionary.GetBool("/EA", false);

            set => this.CosDictionary[PdfNames.EA] = new PdfCosBoolean(value);
        }
    }
}
