using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Information about a page of a file, read without loading the page content.
    /// </summary>
    public class PdfPageInfo
    {
        private PdfCosDictionary pageDictionary;

        internal PdfPageInfo(PdfCosDictionary pageDictionary)
        {
            this.pageDictionary = pageDictionary;
        }

        /// <summary>
        /// Gets the separation information (/SeparationInfo) of the page, or null.
        /// </summary>
        public PdfSeparationInfo SeparationInfo { get; internal set; }
    }
}
