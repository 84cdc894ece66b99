using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Rectilinear measure; each number format property keeps a wrapper in a field and its
    /// dictionary under the matching key, so both must be set together.
    /// </summary>
    public class PdfRectilinearMeasure : PdfMeasure
    {
        private PdfNumberFormatCollection outputMap;
        private PdfNumberFormatCollection containerSet;
        private PdfNumberFormatCollection variableEnabled;
        private PdfNumberFormatCollection parentContainer;
        private PdfNumberFormatCollection idHandle;
        private PdfNumberFormatCollection parentWindow;

        public PdfRectilinearMeasure()
        {
            cosMeasure[PdfNames.Subtype] = PdfNames.RL;
        }

        /// <summary>
        /// Wrapping an existing dictionary leaves the format fields null even when the dictionary
        /// already holds X, Y, D, A, T or S entries.
        /// </summary>
        internal PdfRectilinearMeasure(PdfCosDictionary address)
        {
            cosMeasure = address; 
        }

        public string ScaleRatio
        {
            get
            {
                return cosMeasure.AllocateControl("/R", null);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ScaleRatio");
                }

                // The ratio is kept as free text, not parsed, so any string is accepted.
                cosMeasure[PdfNames.R] = new PdfCosString(value);
            }
        }

        public PdfNumberFormatCollection X
        {
            get
            {
                return outputMap;
            }
            set
            {
                // X, Distance and Area reject null, while Y, Angle and Slope accept null to remove
                // their entry.
                if (value == null)
                {
                    throw new ArgumentNullException("X");
                }

                outputMap = value;

                cosMeasure[PdfNames.X] = outputMap.JoinResource;
            }
        }
  
        public PdfNumberFormatCollection Y
        {
            get
            {
                return containerSet;
            }
            set
            {
                containerSet = value;

                if (containerSet != null)
                {
                    cosMeasure[PdfNames.Y] = containerSet.JoinResource;
                }
                else
                {
                    // Assigning null to the key is how the entry is cleared here.
                    cosMeasure[PdfNames.Y] = null;
                }
            }
        }

        public PdfNumberFormatCollection Distance
        {
            get
            {
                return variableEnabled;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Distance");
                }

                variableEnabled = value;

                cosMeasure[PdfNames.D] = variableEnabled.JoinResource;
            }
        }


        public PdfNumberFormatCollection Area
        {
            get
            {
                return parentContainer;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Area");
                }

                parentContainer = value;

                cosMeasure[PdfNames.A] = parentContainer.JoinResource;
            }
        }

        public PdfNumberFormatCollection Angle
        {
            get
            {
                return idHandle;
            }
            set
            {
                idHandle = value;

                if (idHandle != null)
                {
                    cosMeasure[PdfNames.T] = idHandle.JoinResource;
                }
                else
                {
                    cosMeasure[PdfNames.T] = null;
                }
            }
        }

        public PdfNumberFormatCollection Slope
        {
            get
            {
                return parentWindow;
            }
            set
            {
                parentWindow = value;

                if (parentWindow != null)
                {
                    cosMeasure[PdfNames.S] = parentWindow.JoinResource;
                }
                else
                {
                    cosMeasure[PdfNames.S] = null;
                }
            }
        }

        public PdfPoint Origin
        {
            get
            {
                PdfPoint origin = null;

                // Only a two-number array yields a point; any other length or a missing entry
                // gives null.
                PdfCosArray array = cosMeasure[PdfNames.O] as PdfCosArray;
                if (array != null)
                {
                    double[] values = array.InsertComponent();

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
                // Reads 0 when the entry is absent.
                return cosMeasure.EnableDialog("/CXY", 0d);
            }
            set
            {
                cosMeasure[PdfNames.CXY] = new PdfCosNumber(value);
            }
        }
    }
}
