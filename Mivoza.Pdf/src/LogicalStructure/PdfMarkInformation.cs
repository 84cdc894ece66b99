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

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfMarkInformation class.
        /// </summary>
        public PdfMarkInformation()
        {
            cosDictionary = new PdfCosDictionary();
        }

        #endregion Constructors

        #region Internal constructors

        internal PdfMarkInformation(PdfCosDictionary dictionary)
        {
            this.cosDictionary = dictionary;
        }

        #endregion Internal constructors

        #region Internal properties

        internal PdfCosDictionary CosDictionary => cosDictionary;

        #endregion Internal properties

        #region Public properties

        /// <summary>
        /// Gets or sets whether document is tagged pdf.
        /// </summary>
        public bool IsTaggedPdf
        {
            // Each flag reads as false when its key is missing; the setters always write an
            // explicit boolean.
            get { return cosDictionary.GetKeyValueAsBool(PdfNames.Marked, false); }
            set { cosDictionary[PdfNames.Marked] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets if document has user properties.
        /// </summary>
        public bool HasUserProperties
        {
            get { return cosDictionary.GetKeyValueAsBool(PdfNames.UserProperties, false); }
            set { cosDictionary[PdfNames.UserProperties] = new PdfCosBoolean(value); }
        }

        /// <summary>
        /// Gets or sets whether document has tag suspects.
        /// </summary>
        public bool HasTagSuspects
        {
            get { return cosDictionary.GetKeyValueAsBool(PdfNames.Suspects, false); }
            set { cosDictionary[PdfNames.Suspects] = new PdfCosBoolean(value); }
        }

        #endregion Public properties
    }
}
