using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// A value written to the file exactly as given, for example a hex string "&lt;0A1B&gt;" or a
    /// whole array in PDF syntax. It is never encrypted.
    /// </summary>
    public class PdfCosRawString : PdfCosObject
    {
        private string value;

        /// <summary>
        /// Initializes a new instance of the PdfCosRawString class.
        /// </summary>
        /// <param name="value">The PDF syntax to write.</param>
        public PdfCosRawString(string value)
        {
            ObjectType = PdfCosObjectType.String;
            this.value = value;
        }

        /// <summary>
        /// Gets the PDF syntax.
        /// </summary>
        public string Value
        {
            get
            {
                return value;
            }
        }

        public override string ToString()
        {
            return value;
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.Output, value);
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosRawString raw = objectToMatch as PdfCosRawString;
            return raw != null && raw.value == value;
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosRawString(value);
        }
    }
}
