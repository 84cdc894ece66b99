using System.Globalization;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a reference ("n g R") to an indirect object of a loaded file.
    /// </summary>
    public class PdfCosIndirectReference : PdfCosObject
    {
        #region Members

        private int objectNumber;
        private int generationNumber;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosIndirectReference class.
        /// </summary>
        /// <param name="objectNumber">The object number.</param>
        /// <param name="generationNumber">The generation number.</param>
        public PdfCosIndirectReference(int objectNumber, int generationNumber)
        {
            ObjectType = PdfCosObjectType.IndirectReference;
            this.objectNumber = objectNumber;
            this.generationNumber = generationNumber;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the object number.
        /// </summary>
        public int ObjectNumber
        {
            get
            {
                return objectNumber;
            }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} R", objectNumber, generationNumber);
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.Output, ToString());
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosIndirectReference reference = objectToMatch as PdfCosIndirectReference;
            return reference != null && reference.objectNumber == objectNumber && reference.generationNumber == generationNumber;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosIndirectReference(objectNumber, generationNumber);
        }

        #endregion
    }
}
