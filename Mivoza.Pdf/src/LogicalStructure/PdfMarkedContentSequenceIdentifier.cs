using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents marked content sequence Id.
    /// </summary>
    public class PdfMarkedContentSequenceIdentifier : IPdfStructureElementContent
    {
        #region Fields

        private PdfCosNumber cosNumber;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfMarkedContentSequenceIdentifier class.
        /// </summary>
        public PdfMarkedContentSequenceIdentifier()
        {
            // With no id given, the identifier is whatever the default PdfCosNumber holds.
            cosNumber = new PdfCosNumber();
        }

        /// <summary>
        /// Initializes a new instance of the PdfMarkedContentSequenceIdentifier class.
        /// </summary>
        /// <param name="id">Marked content sequence id.</param>
        public PdfMarkedContentSequenceIdentifier(int id)
        {
            cosNumber = new PdfCosNumber(id);
        }

        #endregion Constructors

        #region Internal constructors

        internal PdfMarkedContentSequenceIdentifier(PdfCosNumber mcid)
        {
            this.cosNumber = mcid;
        }

        #endregion Internal constructors

        #region IPdfStructureElementContent Members

        /// <summary>
        /// Gets underlying cos object.
        /// </summary>
        public PdfCosObject CosContent => cosNumber;

        #endregion IPdfStructureElementContent Members

        #region Public properties

        /// <summary>
        /// Gets or sets marked content squence id.
        /// </summary>
        public int Identifier
        {
            // A fractional value in the number is truncated by the int cast.
            get { return (int)cosNumber.Value; }
            set { cosNumber.Value = value; }
        }

        #endregion Public properties
    }
}
