using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents the PDF null object.
    /// </summary>
    public class PdfCosNull : PdfCosObject
    {
        /// <summary>
        /// The shared null value.
        /// </summary>
        internal static readonly PdfCosNull Instance = new PdfCosNull();

        /// <summary>
        /// Initializes a new instance of the PdfCosNull class.
        /// </summary>
        public PdfCosNull()
        {
            ObjectType = PdfCosObjectType.Null;
        }

        public override string ToString()
        {
            return "null";
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.Output, "null");
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            return objectToMatch is PdfCosNull;
        }
    }
}
