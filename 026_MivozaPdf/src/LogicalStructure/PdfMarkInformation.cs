using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents the mark information dictionary.
    /// </summary>
    public class PdfMarkInformation
    {
        #region Fields

        private PdfCosDictionary address;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfMarkInformation class.
        /// </summary>
        public PdfMarkInformation()
        {
            address = new PdfCosDictionary();
        }

        #endregion Constructors

        #region Internal constructors

        internal PdfMarkInformation(PdfCosDictionary address)
        {
            this.address = address;
        }

        #endregion Internal constructors

        #region Internal properties

        internal PdfCosDictionary JoinResource => address;

        #endregion Internal properties

        #region Public properties

        /// <summary>
        /// Gets or sets whether document is tagged pdf.
        /// </summary>
        public bool IsTaggedPdf
        {
            // Each flag reads as false when its key is missing; the setters always write an
            // explicit boolean.
            get { return address.GetKeyValueAsBool(PdfNames.Marked, false); }
            set { address[PdfNames.Marked] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets if document has user properties.
        /// </summary>
        public bool HasUserProperties
        {
            get { return address.GetKeyValueAsBool(PdfNames.UserProperties, false); }
            set { address[PdfNames.UserProperties] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets whether document has tag suspects.
        /// </summary>
        public bool HasTagSuspects
        {
            get { return address.GetKeyValueAsBool(PdfNames.Suspects, false); }
            set { address[PdfNames.Suspects] = new PdfCosBoolean(value); }
        }

        #endregion Public properties
    }
}
