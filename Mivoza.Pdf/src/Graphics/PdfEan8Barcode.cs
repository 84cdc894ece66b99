using System.Text;

namespace Mivoza.Pdf.Graphics
{

    /// <summary>
    /// Represents EAN-8 barcode.
    /// </summary>
    public class PdfEan8Barcode : PdfEanBarcode
    {

        /// <summary>
        /// Initializes a new instance of the PdfEan8Barcode class.
        /// </summary>
        public PdfEan8Barcode()
        { }

        /// <summary>
        /// Initializes a new instance of the PdfEan8Barcode class with the specified data
        /// to encode.
        /// </summary>
        /// <param name="data">
        /// Data to encode as a barcode.
        /// </param>
        public PdfEan8Barcode(string data) : base(data)
        { }

        /// <summary>
        /// EAN-8 takes 7 digits, split into two groups of four.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            separateCheckDigit = false;
            splitData = true;
            requiredLength = new int[] { 7 };
            groupEncodeCount = 4;
            groupDisplayCount = 4;
        }

        /// <summary>
        /// EAN-8 has no leading digit outside the bars, so the caption has no separate first digit.
        /// </summary>
        protected override string GetFirstDigit()
        {
            return "";
        }

        /// <summary>
        /// The first four digits become raw values 0 to 9, with the digit '3' stored as (char)3,
        /// for the left-half patterns. The middle guard follows, then the rest as digit characters;
        /// "1234567" with its check digit becomes 1,2,3,4, guard, "5670".
        /// </summary>
        protected override string GetDataToEncode(string originalData)
        {
            StringBuilder encodedData = new StringBuilder();
            // Input needs at least four characters, or the indexer throws.
            for (int i = 0; i < 4; i++)
            {
                int digit = originalData[i] - '0';
                encodedData.Append((char)digit);
            }
            encodedData.Append(middleSymbol);
            encodedData.Append(originalData.Substring(4));
            return encodedData.ToString();
        }
    }
}
