/*
 * Wraps a point data dictionary, either a new one marked with type PtData and subtype Cloud or an
 * existing one passed in by internal code, and exposes its Names and XPTS entries as typed arrays.
 * Each getter rebuilds its result from the dictionary on every call and returns null when the
 * entry is not an array. Each setter builds a fresh array and replaces the whole entry.
 * CosPointData hands out the wrapped dictionary so a containing object can store it.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    public class PdfPointData
    {
        private PdfCosDictionary cosDictionary;

        /// <summary>
        /// Creates a dictionary with only Type and Subtype set; Names and XPTS stay absent until
        /// their setters run, so both getters return null until then.
        /// </summary>
        public PdfPointData()
        {
            cosDictionary = new PdfCosDictionaryContainer();
            cosDictionary[PdfNames.Type] = PdfNames.PtData;
            cosDictionary[PdfNames.Subtype] = PdfNames.Cloud;  
        }

        /// <summary>
        /// Wraps the given dictionary as is, without adding Type or Subtype, so reads and writes
        /// through this object act on the caller's dictionary.
        /// </summary>
        internal PdfPointData(PdfCosDictionary dictionary)
        {
            this.cosDictionary = dictionary;
        }

        internal PdfCosDictionary CosPointData
        {
            get
            {
                return cosDictionary;
            }
        }

        public PdfPointDataType[] PointTypes
        {
            get
            {
                PdfPointDataType[] points = null;

                PdfCosArray array = cosDictionary[PdfNames.Names] as PdfCosArray;
                if (array != null)
                {
                    points = new PdfPointDataType[array.Length];

                    for (int i = 0; i < points.Length; i++)
                    {
                        // Strings other than these three names match no branch and leave that
                        // element at the enum's default value, so the result always has one
                        // element per array entry.
                        string type = array.GetElementAsString(i);

                        if (type == "/LAT")
                        {
                            points[i] = PdfPointDataType.Latitude;
                        }
                        else if (type == "/LON")
                        {
                            points[i] = PdfPointDataType.Longitude;
                        }
                        else if (type == "/ALT")
                        {
                            points[i] = PdfPointDataType.Altitude;
                        }
                    }
                }

                return points;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("PointTypes");
                }

                PdfCosArray array = new PdfCosArray();

                // Enum values other than the three handled ones add nothing, so the stored array
                // can be shorter than value: three inputs with one unhandled give a two-name
                // array.
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == PdfPointDataType.Latitude)
                    {
                        array.Add(PdfNames.LAT);
                    }
                    else if (value[i] == PdfPointDataType.Longitude)
                    {
                        array.Add(PdfNames.LON);
                    }
                    else if (value[i] == PdfPointDataType.Altitude)
                    {
                        array.Add(PdfNames.ALT);
                    }
                }

                cosDictionary[PdfNames.Names] = array;
            }
        }

        public double[][] ExtendedPoints
        {
            get
            {
                double[][] coordinatesValues = null;

                PdfCosArray array = cosDictionary[PdfNames.XPTS] as PdfCosArray;
                if (array != null)
                {
                    coordinatesValues = new double[array.Length][];

                    for (int i = 0; i < array.Length; i++)
                    {
                        // An entry that is not itself an array leaves null in that row, so row
                        // indices stay aligned with the stored entries.
                        PdfCosArray coordinates = array[i] as PdfCosArray;
                        if (coordinates != null)
                        {
                            coordinatesValues[i] = coordinates.GetDoubleArray();
                        }
                    }
                }

                return coordinatesValues;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ExtendedPoints");
                }

                PdfCosArray array = new PdfCosArray();

                // The new array is put in the dictionary before it is filled, and it replaces any
                // earlier XPTS entry.
                cosDictionary[PdfNames.XPTS] = array;

                for (int i = 0; i < value.Length; i++)
                {
                    double[] coordinateValues = value[i];
                    // Null rows are skipped, so later rows shift down: {a, null, b} is stored as
                    // two entries and read back as {a, b}.
                    if (coordinateValues != null)
                    {
                        array.Add(new PdfCosArray(coordinateValues));
                    }
                }
            }
        }
    }
}
