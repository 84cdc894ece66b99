using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// A string holding binary data (for example an indexed colour palette); it is written in
    /// hexadecimal form.
    /// </summary>
    public class PdfCosBinaryString : PdfCosString
    {
        /// <summary>
        /// Initializes a new instance of the PdfCosBinaryString class.
        /// </summary>
        /// <param name="data">The bytes of the string.</param>
        public PdfCosBinaryString(byte[] data)
            : base(data)
        {
        }

        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            byte[] data = BinaryValue;
            if (data != null)
            {
                data = saveContext.SecurityHandler.EncryptString(data, (int)objectNumber, 0);
            }
            PdfTokenWriter.WriteText(saveContext.Output, PdfValueConverter.ToHexString(data));
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosBinaryString(BinaryValue);
        }
    }
}
