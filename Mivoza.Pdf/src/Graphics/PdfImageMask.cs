using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents image mask.
    /// </summary>
    public abstract class PdfImageMask
    {
        /// <summary>
        /// Represents image mask.
        /// </summary>
        public PdfImageMask()
        {
        }

        /// <summary>
        /// Returns null by default, so a base mask adds no mask entry.
        /// </summary>
        internal virtual PdfCosObject GetMaskObject()
        {
            return null;
        }
    }
}
