/*
 * Exposes a 3D cross section as typed properties over one COS dictionary, and holds no state of
 * its own besides that dictionary. Every getter reads its key on each call and every setter writes
 * straight back. So when Pdf3DCrossSectionCollection has put this dictionary into its /SA array,
 * edits show up there without any further call. Array-valued getters return null when the key is
 * missing or holds something other than an array, and setters given null assign null to the key.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D cross section.
    /// </summary>
    public class Pdf3DCrossSection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DCrossSection"/> class.
        /// </summary>
        public Pdf3DCrossSection()
        {
            // Seeds /PO and /IV with the same values the Opacity and VisibleIntersection getters
            // fall back to, so a new section reads the same whether or not these keys exist.
            this.CosDictionary = new PdfCosDictionaryContainer();
            this.CosDictionary[PdfNames.PO] = new PdfCosNumber(0.5);
            this.CosDictionary[PdfNames.IV] = new PdfCosBoolean(false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DCrossSection"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DCrossSection(PdfCosDictionary dictionary)
        {
            // Wraps the given dictionary as is, with no defaults added; edits through the
            // properties change that dictionary.
            this.CosDictionary = dictionary;
        }

        /// <summary>
        /// Gets or sets the cross section resource.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; set; }

        /// <summary>
        /// Gets or sets the center of rotation.
        /// </summary>
        public double[] CenterOfRotation
        {
            get
            {
                double[] center = null;
                var centerArray = this.CosDictionary[PdfNames.C] as PdfCosArray;
                if (centerArray != null)
                {
                    center = centerArray.GetDoubleArray();
                }

                return center;
            }

            set
            {
                if (value != null)
                {
                    // The length is checked before anything is written, so a wrong-sized array
                    // throws ArgumentOutOfRangeException and leaves /C unchanged.
                    if (value.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("Center", "Center array must have 3 elements.");
                    }

                    // Builds the COS array from the three doubles and replaces any previous /C
                    // entry.
                    var centerArray = new PdfCosArray(value);
                    this.CosDictionary[PdfNames.C] = centerArray;
                }
                else
                {
                    this.CosDictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the cross section orientation.
        /// </summary>
        public object[] Orientation
        {
            get
            {
                object[] orientation = null;
                var orientationArray = this.CosDictionary[PdfNames.O] as PdfCosArray;
                if (orientationArray != null)
                {
                    orientation = new object[orientationArray.Length];
                    for (int i = 0; i < orientation.Length; i++)
                    {
                        // Null entries in /O stay null in the result, so a caller can tell an
                        // unset entry from one holding 0.
                        if (orientationArray.GetElement(i) is PdfCosNull)
                        {
                            orientation[i] = null;
                        }
                        else
                        {
                            orientation[i] = orientationArray.GetElementAsNumber(i);
                        }
                    }
                }

                return orientation;
            }

            set
            {
                if (value != null)
                {
                    if (value.Length != 3)
                    {
                        throw new ArgumentOutOfRangeException("Orientation", "Orientation array must have 3 elements.");
                    }

                    var orientationArray = new PdfCosArray();
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i] == null)
                        {
                            orientationArray.Add(new PdfCosNull());
                        }
                        else
                        {
                            // Each non-null element is unboxed with a cast to double, so it must
                            // hold a boxed double; a boxed int such as 1 makes the cast throw
                            // InvalidCastException partway through the loop, before /O is
                            // assigned.
                            orientationArray.Add(new PdfCosNumber((double)value[i]));
                        }
                    }

                    this.CosDictionary[PdfNames.O] = orientationArray;
                }
                else
                {
                    this.CosDictionary[PdfNames.O] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity. Ranges from 0 to 1.
        /// </summary>
        public double Opacity
        {
            get => this.CosDictionary.GetNumber("/PO", 0.5);

            set
            {
                // Out-of-range values are clamped rather than rejected: -0.2 is stored as 0 and
                // 1.5 as 1.
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 1)
                {
                    value = 1;
                }

                this.CosDictionary[PdfNames.PO] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the cross section color.
        /// </summary>
        public PdfRgbColor Color
        {
            get
            {
                PdfRgbColor color = null;
                var colorArray = this.CosDictionary[PdfNames.PC] as PdfCosArray;
                if (colorArray != null)
                {
                    // /PC is read as four entries, a colour space name first and then three
                    // components; an array of any other length, such as a bare three-number RGB
                    // array, reads as null.
                    if (colorArray.Length == 4)
                    {
                        // Components in 0 to 1 are scaled to bytes with +0.5 so that the cast
                        // rounds rather than truncates: 0.5 * 255 = 127.5, plus 0.5 is 128.0,
                        // giving 128.
                        byte r = (byte)((colorArray.GetElementAsNumber(1) * 255.0) + 0.5);
                        byte g = (byte)((colorArray.GetElementAsNumber(2) * 255.0) + 0.5);
                        byte b = (byte)((colorArray.GetElementAsNumber(3) * 255.0) + 0.5);
                        color = new PdfRgbColor(r, g, b);
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    var colorArray = new PdfCosArray();
                    // The colour space name goes first, which is why the getters skip index 0 and
                    // read components from indices 1 to 3. Bytes become fractions by dividing by
                    // 255, so R = 128 is stored as about 0.502 and reads back as 128.
                    colorArray.Add(new PdfCosName("/DeviceRGB"));
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));
                    this.CosDictionary[PdfNames.PC] = colorArray;
                }
                else
                {
                    this.CosDictionary[PdfNames.PC] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to display intersection boundaries with other 3D artwork objects and with the scene boundaries.
        /// </summary>
        public bool VisibleIntersection
        {
            // Defaults to false when /IV is absent, matching the value the constructor writes.
            get => this.CosDictionary.GetBool("/IV", false);

            set => this.CosDictionary[PdfNames.IV] = new PdfCosBoolean(value);
        }

        /// <summary>
        /// Gets or sets the intersection boundaries color.
        /// </summary>
        public PdfRgbColor IntersectionColor
        {
            get
            {
                PdfRgbColor color = null;
                var colorArray = this.CosDictionary[PdfNames.IC] as PdfCosArray;
                if (colorArray != null)
                {
                    // Same four-entry layout and rounding as Color, but read from /IC.
                    if (colorArray.Length == 4)
                    {
                        byte r = (byte)((colorArray.GetElementAsNumber(1) * 255.0) + 0.5);
                        byte g = (byte)((colorArray.GetElementAsNumber(2) * 255.0) + 0.5);
                        byte b = (byte)((colorArray.GetElementAsNumber(3) * 255.0) + 0.5);
                        color = new PdfRgbColor(r, g, b);
                    }
                }

                return color;
            }

            set
            {
                if (value != null)
                {
                    var colorArray = new PdfCosArray();
                    colorArray.Add(new PdfCosName("/DeviceRGB"));
                    colorArray.Add(new PdfCosNumber(value.R / 255.0));
                    colorArray.Add(new PdfCosNumber(value.G / 255.0));
                    colorArray.Add(new PdfCosNumber(value.B / 255.0));
                    this.CosDictionary[PdfNames.IC] = colorArray;
                }
                else
                {
                    this.CosDictionary[PdfNames.IC] = null;
                }
            }
        }
    }
}
