using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// A destination given by name. In the document's named destinations the name is bound to the
    /// destination it stands for.
    /// </summary>
    public class PdfNamedDestination : PdfDestination
    {
        private PdfDestination destination;

        /// <summary>
        /// Creates a named destination with no name yet.
        /// </summary>
        public PdfNamedDestination()
        {
            this.type = PdfDestinationType.NamedDestination;
        }

        /// <summary>
        /// The name object written under /Dest or /D: a string, or a name in older files.
        /// </summary>
        internal PdfCosObject NameObject { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                if (NameObject is PdfCosString cosString)
                {
                    return cosString.Value;
                }
                if (NameObject is PdfCosName cosName)
                {
                    return cosName.Value.TrimStart('/');
                }
                return null;
            }
            set
            {
                NameObject = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the destination the name stands for.
        /// </summary>
        public PdfDestination Destination
        {
            get { return destination; }
            set { destination = value; }
        }
    }
}
