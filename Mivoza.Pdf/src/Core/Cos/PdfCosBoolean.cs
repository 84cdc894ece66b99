using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a PDF boolean object.
    /// </summary>
    public class PdfCosBoolean : PdfCosObject
    {
        #region Members

        /// <summary>
        /// Shared true and false values.
        /// </summary>
        public static readonly PdfCosBoolean True = new PdfCosBoolean(true);
        public static readonly PdfCosBoolean False = new PdfCosBoolean(false);

        private bool value;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosBoolean class with the specified value.
        /// </summary>
        public PdfCosBoolean(bool value)
        {
            ObjectType = PdfCosObjectType.Boolean;
            this.value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public bool Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                MarkModified();
            }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return value ? "true" : "false";
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.Output, value ? "true" : "false");
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosBoolean boolean = objectToMatch as PdfCosBoolean;
            return boolean != null && boolean.value == value;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosBoolean(value);
        }

        #endregion
    }
}
