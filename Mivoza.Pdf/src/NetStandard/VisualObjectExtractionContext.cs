/*
 * Extends TextExtractionContext, built over the same dictionary, with two flags, IncludeImageData
 * and KeepGraphicContainers; both start false, as bool fields do, and are stored without checks.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class VisualObjectExtractionContext : TextExtractionContext
    {
        private bool includeImageData;

        private bool keepGraphicContainers;

        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        internal VisualObjectExtractionContext(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        internal bool IncludeImageData
        {
            get => includeImageData;

            set => includeImageData = value;
        }

        internal bool KeepGraphicContainers
        {
            get => keepGraphicContainers;

            set => keepGraphicContainers = value;
        }
    }
}
