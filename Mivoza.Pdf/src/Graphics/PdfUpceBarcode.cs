using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// 
    /// Contains a concrete implementation of UPC-E barcode ( UPC - zero suppressed version ). 
    /// UPC barcodes are defined in ISO/IEC 15420.
    /// The parity of the encoded digits is selected by the number system digit and the check digit.
    /// 
    /// </summary>
    public class PdfUpceBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Twenty parity rows: index 0 to 9 is the check digit when the number system is 0, index
        /// 10 to 19 is the check digit plus 10 when it is 1. Each row holds an offset per data
        /// digit (0 or 16) that is added to that digit to pick its symbol set.
        /// </summary>
        byte[][] parityPatterns;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpceBarcode"/> class.
        /// </summary>
        public PdfUpceBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUpceBarcode"/> class with specific data.
        /// </summary>
        /// <param name="data">Data to be encoded.</param>
        public PdfUpceBarcode(string data) : base(data)
        {
        }

        /// <summary>
        /// Initialize common variables for all EAN barcodes.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // UPC-E shows the check digit in the text but never encodes it as a bar symbol,
            // because its value is carried only by the parity pattern.
            separateCheckDigit = true;
            splitData = false;

            // Seven digits: the number system digit followed by six data digits. The check digit
            // is computed, not supplied.
            requiredLength = new int[] { 7 };

            parityPatterns = new byte[20][];
            parityPatterns[0] = new byte[] { 16, 16, 16, 0, 0, 0 };
            parityPatterns[1] = new byte[] { 16, 16, 0, 16, 0, 0 };
            parityPatterns[2] = new byte[] { 16, 16, 0, 0, 16, 0 };
            parityPatterns[3] = new byte[] { 16, 16, 0, 0, 0, 16 };
            parityPatterns[4] = new byte[] { 16, 0, 16, 16, 0, 0 };
            parityPatterns[5] = new byte[] { 16, 0, 0, 16, 16, 0 };
            parityPatterns[6] = new byte[] { 16, 0, 0, 0, 16, 16 };
            parityPatterns[7] = new byte[] { 16, 0, 16, 0, 16, 0 };
            parityPatterns[8] = new byte[] { 16, 0, 16, 0, 0, 16 };
            parityPatterns[9] = new byte[] { 16, 0, 0, 16, 0, 16 };
            parityPatterns[10] = new byte[] { 0, 0, 0, 16, 16, 16 };
            parityPatterns[11] = new byte[] { 0, 0, 16, 0, 16, 16 };
            parityPatterns[12] = new byte[] { 0, 0, 16, 16, 0, 16 };
            parityPatterns[13] = new byte[] { 0, 0, 16, 16, 16, 0 };
            parityPatterns[14] = new byte[] { 0, 16, 0, 0, 16, 16 };
            parityPatterns[15] = new byte[] { 0, 16, 16, 0, 0, 16 };
            parityPatterns[16] = new byte[] { 0, 16, 16, 16, 0, 0 };
            parityPatterns[17] = new byte[] { 0, 16, 0, 16, 0, 16 };
            parityPatterns[18] = new byte[] { 0, 16, 0, 16, 16, 0 };
            parityPatterns[19] = new byte[] { 0, 16, 16, 0, 16, 0 };

            // Extra symbol kept under char 255 with its own bar pattern.
            SymbolTable[(char)255] = new BarcodeSymbol((char)255, 0, new byte[] { 0, 1, 1, 1, 1, 1, 1 });
        }

        /// <summary>
        /// Return actual text which will be rendered ( may be different with data, for example PdfUpc12Barcode prepends zeroes to data ).
        /// We overriding default behaviour to add checksum to text visible at the bottom of barcode.
        /// </summary>
        protected override string GetBarcodeText()
        {
            // determine data encoding schema
            string encodingSchema = ExpandToUpcA(data);

            // calculate checksum symbols
            string checkSumSymbols = new string(GetCheckSumSymbols(encodingSchema));

            // concatenate data with checksum digets
            return data + checkSumSymbols;
        }

        /// <summary>
        /// Return actual symbols ( with start and end characters ) which shoud be rendered ( may be different with data, for example PdfUpc12Barcode prepends zeroes to data ).
        /// </summary>
        /// <returns>Barcode symbols.</returns>
        protected override string GetBarcodeSymbols()
        {
            // The start and stop symbols are emitted only when one is defined (not '\0') and
            // start/stop characters are shown.
            string startString = startSymbol != '\0' && showStartStopCharacters ? new string(startSymbol, 1) : "";
            string stopString = stopSymbol != '\0' && showStartStopCharacters ? new string(stopSymbol, 1) : "";
            // The number system digit is skipped because it is not drawn as bars; it only selects
            // the parity row inside GetDataToEncode.
            return startString + GetDataToEncode(data.Substring(1)) + stopString;
        }

        /// <summary>
        /// Return data symbols with the parity selected by the number system digit and the check digit.
        /// </summary>
        /// <param name="originalData">Data to encode.</param>
        protected override string GetDataToEncode(string originalData)
        {
            // create result container 
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // determine data encoding schema
            string encodingSchema = ExpandToUpcA(data);

            // calculate checksum digit
            int checkDigit = GetCheckSumSymbols(encodingSchema)[0] - '0';
            // Number system 1 uses the second half of the table, so for example check digit 3
            // selects row 13.
            checkDigit = (data[0] == '0') ? checkDigit : (checkDigit + 10);

            // The index stays in the range 0 to 19 only because ValidateData accepts just '0' or
            // '1' as the first character.
            byte[] parity = parityPatterns[checkDigit];

            for (int i = 0; i < originalData.Length; i++)
            {
                int digit = originalData[i] - '0';
                // The offset 0 or 16 moves the character code, so for example digit 5 with offset
                // 16 becomes char 21, a key in the second symbol set.
                sb.Append((char)(digit + parity[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// For UPC-E symbol the last data digit ( upceData[6] ) selects how the compressed data is expanded 
        /// to the UPC-A form used for the check digit calculation.
        /// 
        /// Selection 0, 1, or 2: two manufacturer digits, the selection digit, four zeroes, then three product digits.
        /// Selection 3:	three manufacturer digits, five zeroes, then two product digits.
        /// Selection 4:	four manufacturer digits, five zeroes, then one product digit.
        /// Selections 5 - 9:	five manufacturer digits, four zeroes, then the selection digit.
        /// 
        /// The number system character ( upceData[0] ) is prepended to the result.
        /// </summary>
        /// <param name="upceData">Current barcode data.</param>
        private string ExpandToUpcA(string upceData)
        {
            // Every digit 0 to 9 hits exactly one branch below, so the empty string is only left
            // in place when upceData[6] is not a digit.
            string currentSelection = "";

            if (upceData[6] == '0' || upceData[6] == '1' || upceData[6] == '2')
            {
                // Example: "0123450" with selection 0 gives "12" + "0" + "0000" + "345" =
                // "12000000345".
                currentSelection = upceData.Substring(1, 2) + upceData.Substring(6, 1) + "0000" + upceData.Substring(3, 3);
            }

            if (upceData[6] == '3')
            {
                // Example: "0123453" gives "123" + "00000" + "45".
                currentSelection = upceData.Substring(1, 3) + "00000" + upceData.Substring(4, 2);
            }

            if (upceData[6] == '4')
            {
                currentSelection = upceData.Substring(1, 4) + "00000" + upceData.Substring(5, 1);
            }

            if (upceData[6] == '5' || upceData[6] == '6' || upceData[6] == '7' || upceData[6] == '8' || upceData[6] == '9')
            {
                // Example: "0123457" gives "12345" + "0000" + "7".
                currentSelection = upceData.Substring(1, 5) + "0000" + upceData.Substring(6, 1);
            }

            // Every branch yields ten digits, so the result always has eleven digits, the length
            // used for the UPC-A check digit.
            return upceData.Substring(0, 1) + currentSelection;
        }

        /// <summary>
        /// Base validation runs first; the number-system test reads rawData[0] only when that
        /// validation has passed.
        /// </summary>
        protected internal override bool ValidateData(string rawData)
        {
            bool result = base.ValidateData(rawData);

            // first character in data here will denote schema how to decompress for UPC-A
            // also only codes 0 and 1 are reserved for UPC, other values will indicate EAN, so data cannot be valdiated as UPC-E
            if (result && rawData[0] != '0' && rawData[0] != '1')
            {
                result = false;
            }

            return result;
        }
    }
}
