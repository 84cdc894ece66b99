namespace Mivoza.Pdf.Graphics
{

    /// <summary>
    /// Represents EAN-13 barcode.
    /// </summary>
    public class PdfEan13Barcode : PdfEanBarcode
    {

        /// <summary>
        /// Initializes a new instance of the PdfEan13Barcode class.
        /// </summary>
        public PdfEan13Barcode()
        { }

        /// <summary>
        /// Initializes a new instance of the PdfEan13Barcode class with the specified data
        /// to encode.
        /// </summary>
        /// <param name="data">
        /// Data to encode as a barcode.
        /// </param>
        public PdfEan13Barcode(string data) : base(data)
        { }

        /// <summary>
        /// EAN-13 takes 12 digits. The left and right halves are split and each encoded as a group
        /// of 6, and the check digit is not printed apart from the rest.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            separateCheckDigit = false;
            splitData = true;
            requiredLength = new int[] { 12 };
            groupEncodeCount = 6;
            groupDisplayCount = 6;
        }
    }
}
