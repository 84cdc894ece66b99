using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Base class for destinations: a place in a document that a link, an action or an outline item
    /// goes to.
    /// </summary>
    public abstract class PdfDestination
    {
        /// <summary>
        /// The kind of the destination, set by the derived classes.
        /// </summary>
        protected PdfDestinationType type;

        /// <summary>
        /// The destination array ([page /Mode params...]) written under /Dest or /D.
        /// </summary>
        internal PdfCosArray DestinationArray { get; set; }

        /// <summary>
        /// Gets the kind of the destination.
        /// </summary>
        public PdfDestinationType Type
        {
            get { return type; }
        }
    }
}
