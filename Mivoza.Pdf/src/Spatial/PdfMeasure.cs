using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Base class for measure dictionaries, which relate the coordinates of a page, form or image
    /// to real-world units.
    /// </summary>
    public abstract class PdfMeasure
    {
        /// <summary>
        /// The measure dictionary.
        /// </summary>
        protected PdfCosDictionary cosMeasure;

        /// <summary>
        /// Creates an empty measure dictionary; the derived class sets its /Subtype.
        /// </summary>
        protected PdfMeasure()
        {
            cosMeasure = new PdfCosDictionary();
            cosMeasure[PdfNames.Type] = PdfNames.Measure;
        }

        /// <summary>
        /// Gets the measure dictionary.
        /// </summary>
        internal PdfCosDictionary CosMeasure
        {
            get { return cosMeasure; }
        }

        /// <summary>
        /// Wraps a loaded measure dictionary in the class its /Subtype names, or returns null for a
        /// subtype this library has no class for.
        /// </summary>
        internal static PdfMeasure Create(PdfCosDictionary measureDictionary)
        {
            switch (measureDictionary.GetKeyValueAsString(PdfNames.Subtype, "/RL"))
            {
                case "/RL":
                    return new PdfRectilinearMeasure(measureDictionary);
                default:
                    return null;
            }
        }
    }
}
