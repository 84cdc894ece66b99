using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Base class for the coordinate system dictionaries of geospatial measures.
    /// </summary>
    public abstract class PdfCoordinateSystem
    {
        /// <summary>
        /// The coordinate system dictionary.
        /// </summary>
        protected PdfCosDictionary cosCoodinateSystem;

        /// <summary>
        /// Creates an empty coordinate system dictionary; the derived class sets its /Type.
        /// </summary>
        protected PdfCoordinateSystem()
        {
            cosCoodinateSystem = new PdfCosDictionary();
        }
    }
}
