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
        private PdfCosDictionary cosDictionary;
        private PdfStandardRectangle bounds;
        private PdfMeasure measure;
        private PdfPointData pointData;

        public PdfViewport()
        {
            cosDictionary = new PdfCosDictionaryContainer();
            cosDictionary[PdfNames.Type] = PdfNames.Viewport;
            // Setting through the property writes an empty BBox so a new viewport always carries
            // bounds.
            Bounds = new PdfStandardRectangle(0,0,0,0);
        }

        internal PdfViewport(PdfCosDictionary dictionary)
        {
            this.cosDictionary = dictionary;

            // Wrappers are built once here; later direct edits to the dictionary are not reflected
            // in these fields.
            PdfCosArray array = dictionary[PdfNames.BBox] as PdfCosArray;
            if (array != null)
            {
                // The rectangle shares the existing BBox array rather than copying it.
                bounds = new PdfStandardRectangle();
                bounds.CosArray = array;
            }

            PdfCosDictionary measureAddress = dictionary[PdfNames.Measure] as PdfCosDictionary;
            if (measureAddress != null)
            {
                // The factory picks the measure subclass from the stored dictionary.
                measure = PdfMeasure.Create(measureAddress);
            }

            PdfCosDictionary pointAddress = dictionary[PdfNames.PtData] as PdfCosDictionary;
            if (pointAddress != null)
            {
                pointData = new PdfPointData(pointAddress);
            }
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDictionary;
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
                return bounds;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Bounds");
                }

                bounds = value;

                // The rectangle's own array is stored, so later changes to that rectangle show up
                // in the dictionary.
                cosDictionary[PdfNames.BBox] = value.CosArray;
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
                return cosDictionary.GetString("/Name", null);
            }
            set
            {
                // Null removes the Name entry instead of writing an empty string.
                if (value != null)
                {
                    cosDictionary[PdfNames.Name] = new PdfCosString(value);
                }
                else
                {
                    cosDictionary[PdfNames.Name] = null;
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
                return measure;
            }
            set
            {
                measure = value;

                if (measure != null)
                {
                    cosDictionary[PdfNames.Measure] = measure.CosMeasure;
                }
                else
                {
                    cosDictionary[PdfNames.Measure] = null;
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
                return pointData;
            }
            set
            {
                pointData = value;

                if (pointData != null)
                {
                    cosDictionary[PdfNames.PtData] = pointData.CosPointData;
                }
                else
                {
                    cosDictionary[PdfNames.PtData] = null;
                }
            }
        }
    }
}
