/*
 * Wraps a measure dictionary of subtype RL and keeps six number-format collections in fields
 * alongside their X, Y, D, A, T and S entries. The format getters return the cached fields. These
 * are set from the dictionary once, when an existing one is wrapped, and afterwards only by the
 * setters, so edits made directly to the dictionary are not seen through them. Each format setter
 * updates its field and its entry together. X, Distance and Area reject null, while Y, Angle and
 * Slope accept it and write null to their entry. ScaleRatio, Origin and CXY read the dictionary on
 * every call.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    public class PdfRectilinearMeasure : PdfMeasure
    {
        private PdfNumberFormatCollection x;
        private PdfNumberFormatCollection y;
        private PdfNumberFormatCollection distance;
        private PdfNumberFormatCollection area;
        private PdfNumberFormatCollection angle;
        private PdfNumberFormatCollection slope;

        /// <summary>
        /// Sets only the subtype; every format field stays null until its setter is called, even
        /// though the X, Distance and Area setters refuse null.
        /// </summary>
        public PdfRectilinearMeasure()
        {
            cosMeasure[PdfNames.Subtype] = PdfNames.RL;
        }

        /// <summary>
        /// Wrapping an existing dictionary wraps its X, Y, D, A, T and S arrays in the format
        /// fields; an absent entry leaves its field null.
        /// </summary>
        internal PdfRectilinearMeasure(PdfCosDictionary dictionary)
        {
            // The dictionary must be assigned first, because LoadFormats reads each format array
            // from cosMeasure.
            cosMeasure = dictionary; 
            x = LoadFormats(PdfNames.X);
            y = LoadFormats(PdfNames.Y);
            distance = LoadFormats(PdfNames.D);
            area = LoadFormats(PdfNames.A);
            angle = LoadFormats(PdfNames.T);
            slope = LoadFormats(PdfNames.S);
        }

        /// <summary>
        /// Returns null when the key is missing or holds something other than an array, which
        /// leaves the matching field null.
        /// </summary>
        private PdfNumberFormatCollection LoadFormats(PdfCosName key)
        {
            PdfCosArray array = cosMeasure[key] as PdfCosArray;
            return array != null ? new PdfNumberFormatCollection(array) : null;
        }

        public string ScaleRatio
        {
            get
            {
                // Reads the R entry as a string and gives null when it is absent, rather than
                // throwing as the setter does for null.
                return cosMeasure.GetString("/R", null);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ScaleRatio");
                }

                cosMeasure[PdfNames.R] = new PdfCosString(value);
            }
        }

        public PdfNumberFormatCollection X
        {
            get
            {
                return x;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("X");
                }

                x = value;

                // The field and the X entry are updated together, so the getter and the dictionary
                // agree after every successful set.
                cosMeasure[PdfNames.X] = x.CosArray;
            }
        }
  
        public PdfNumberFormatCollection Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;

                if (y != null)
                {
                    cosMeasure[PdfNames.Y] = y.CosArray;
                }
                else
                {
                    // Unlike X, Distance and Area, clearing Y is allowed and assigns null to its
                    // entry.
                    cosMeasure[PdfNames.Y] = null;
                }
            }
        }

        public PdfNumberFormatCollection Distance
        {
            get
            {
                return distance;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Distance");
                }

                distance = value;

                // A null value throws before either the field or the D entry changes, so both keep
                // their previous value.
                cosMeasure[PdfNames.D] = distance.CosArray;
            }
        }


        public PdfNumberFormatCollection Area
        {
            get
            {
                return area;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Area");
                }

                area = value;

                cosMeasure[PdfNames.A] = area.CosArray;
            }
        }

        public PdfNumberFormatCollection Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;

                if (angle != null)
                {
                    cosMeasure[PdfNames.T] = angle.CosArray;
                }
                else
                {
                    // Clearing the angle formats assigns null to T, the same way Y and Slope
                    // handle null.
                    cosMeasure[PdfNames.T] = null;
                }
            }
        }

        public PdfNumberFormatCollection Slope
        {
            get
            {
                return slope;
            }
            set
            {
                slope = value;

                if (slope != null)
                {
                    cosMeasure[PdfNames.S] = slope.CosArray;
                }
                else
                {
                    cosMeasure[PdfNames.S] = null;
                }
            }
        }

        /// <summary>
        /// Read-only, with no setter; a new point is built from the O array on each read.
        /// </summary>
        public PdfPoint Origin
        {
            get
            {
                PdfPoint origin = null;

                PdfCosArray array = cosMeasure[PdfNames.O] as PdfCosArray;
                if (array != null)
                {
                    double[] values = array.GetDoubleArray();

                    // Only an array of exactly two numbers yields a point: [10 20] gives (10, 20),
                    // while [1 2 3] or an empty array gives null.
                    if (values.Length == 2)
                    {
                        origin = new PdfPoint(values[0], values[1]);
                    }
                }

                return origin;
            }
        }

        public double CXY
        {
            get
            {
                // Returns 0 when CXY is absent, so a missing entry and an explicit zero read the
                // same.
                return cosMeasure.GetNumber("/CXY", 0d);
            }
            set
            {
                cosMeasure[PdfNames.CXY] = new PdfCosNumber(value);
            }
        }
    }
}
