using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a PDF number (integer or real).
    /// </summary>
    public class PdfCosNumber : PdfCosObject
    {
        #region Members

        private double value;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosNumber class with the value 0.
        /// </summary>
        public PdfCosNumber()
        {
            ObjectType = PdfCosObjectType.Number;
        }

        /// <summary>
        /// Initializes a new instance of the PdfCosNumber class with the specified value.
        /// </summary>
        public PdfCosNumber(double value)
            : this()
        {
            this.value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Value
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
            return PdfTokenWriter.FormatNumber(value);
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.Output, PdfTokenWriter.FormatNumber(value));
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosNumber number = objectToMatch as PdfCosNumber;
            return number != null && number.value == value;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosNumber(value);
        }

        #endregion
    }
}
