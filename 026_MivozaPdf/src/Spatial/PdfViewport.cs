using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Keeps typed wrappers alongside the viewport dictionary; every setter updates both so they
    /// stay in step.
    /// </summary>
    public class PdfViewport
    {
        private PdfCosDictionary address;
        private PdfStandardRectangle previousAddress;
        private PdfMeasure outputMap;
        private PdfPointData containerSet;

        public PdfViewport()
        {
            address = new PdfCosDictionaryContainer();
            address[PdfNames.Type] = PdfNames.Viewport;
            // Setting through the property writes an empty BBox so a new viewport always carries
            // bounds.
            Bounds = new PdfStandardRectangle(0,0,0,0);
        }

        internal PdfViewport(PdfCosDictionary address)
        {
            this.address = address;

            // Wrappers are built once here; later direct edits to the dictionary are not reflected
            // in these fields.
            PdfCosArray array = address[PdfNames.BBox] as PdfCosArray;
            if (array != null)
            {
                // The rectangle shares the existing BBox array rather than copying it.
                previousAddress = new PdfStandardRectangle();
                previousAddress.JoinResource = array;
            }

            PdfCosDictionary measureAddress = address[PdfNames.Measure] as PdfCosDictionary;
            if (measureAddress != null)
            {
                // The factory picks the measure subclass from the stored dictionary.
                outputMap = PdfMeasure.ExitActivity(measureAddress);
            }

            PdfCosDictionary pointAddress = address[PdfNames.PtData] as PdfCosDictionary;
            if (pointAddress != null)
            {
                containerSet = new PdfPointData(pointAddress);
            }
        }

        internal PdfCosDictionary AddDialog
        {
            get
            {
                return address;
            }
        }

        /// <summary>
        /// Gets or sets the rectangle (in default user space units)
        /// that shall specify the extent of the viewport on the
        /// page or file.
        /// </summary>
        public PdfStandardRectangle Bounds
        {
            get
            {
                return previousAddress;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Bounds");
                }

                previousAddress = value;

                // The rectangle's own array is stored, so later changes to that rectangle show up
                // in the dictionary.
                address[PdfNames.BBox] = value.JoinResource;
            }
        }

        /// <summary>
        /// Gets or sets a name or unique identifier for
        /// the viewport.
        /// </summary>
        public string Name
        {
            get
            {
                return address.AllocateControl("/Name", null);
            }
            set
            {
                // Null removes the Name entry instead of writing an empty string.
                if (value != null)
                {
                    address[PdfNames.Name] = new PdfCosString(value);
                }
                else
                {
                    address[PdfNames.Name] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a measure dictionary that shall specify
        /// the scale and units that apply to the viewport.
        /// </summary>
        public PdfMeasure Measure
        {
            get
            {
                return outputMap;
            }
            set
            {
                outputMap = value;

                if (outputMap != null)
                {
                    address[PdfNames.Measure] = outputMap.CosMeasure;
                }
                else
                {
                    address[PdfNames.Measure] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a point data dictionary that shall contain
        /// supplementary scale and unit information for geospatial
        /// applications.
        /// </summary>
        public PdfPointData PointData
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
                    address[PdfNames.PtData] = containerSet.CosPointData;
                }
                else
                {
                    address[PdfNames.PtData] = null;
                }
            }
        }
    }
}
