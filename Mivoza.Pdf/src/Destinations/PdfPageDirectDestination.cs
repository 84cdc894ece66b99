using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// A destination that names its page by the page object.
    /// </summary>
    public class PdfPageDirectDestination : PdfPageDestination
    {
        private PdfPage page;

        /// <summary>
        /// Creates a destination with no page yet.
        /// </summary>
        public PdfPageDirectDestination()
        {
            this.type = PdfDestinationType.PageDirectDestination;
        }

        /// <summary>
        /// Wraps a loaded destination array whose first item is the page object (or a reference
        /// to it).
        /// </summary>
        internal PdfPageDirectDestination(PdfCosArray array)
        {
            this.DestinationArray = array;
            this.type = PdfDestinationType.PageDirectDestination;
        }

        /// <summary>
        /// Gets or sets the target page.
        /// </summary>
        public PdfPage Page
        {
            get
            {
                return page;
            }
            set
            {
                // Positions set later are taken in this page's visual coordinates.
                page = value;
                DestinationArray[0] = page != null ? (PdfCosObject)page.ContentStreamContainer : new PdfCosNull();
            }
        }

        internal override double PageHeight
        {
            get { return page != null ? page.Height : 0; }
        }
    }
}
