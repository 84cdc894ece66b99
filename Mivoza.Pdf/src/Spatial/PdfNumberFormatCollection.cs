using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// An array of number format dictionaries used by a measure for one kind of value (distance,
    /// area, ...).
    /// </summary>
    public class PdfNumberFormatCollection
    {
        private readonly PdfCosArray numberFormats;

        /// <summary>
        /// Creates an empty collection.
        /// </summary>
        public PdfNumberFormatCollection()
        {
            numberFormats = new PdfCosArray();
        }

        /// <summary>
        /// Wraps a loaded array of number format dictionaries.
        /// </summary>
        internal PdfNumberFormatCollection(PdfCosArray array)
        {
            numberFormats = array;
        }

        /// <summary>
        /// Gets the array of number format dictionaries.
        /// </summary>
        internal PdfCosArray CosArray
        {
            get { return numberFormats; }
        }
    }
}
