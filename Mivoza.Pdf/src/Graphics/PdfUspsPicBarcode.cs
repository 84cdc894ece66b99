using System;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// 
    /// USPS Intelligent Mail® package barcode (IMpb)
    /// GS1-128 is a data structure used in bar-coding.
    /// 
    /// GS1-128 data includes an Application Identifier (AI) 
    /// that identifies the content and type of content following it.
    /// 
    /// </summary>
    public class PdfUspsPicBarcode : PdfCode128CBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsPicBarcode"/> class.
        /// </summary>
        public PdfUspsPicBarcode() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsPicBarcode"/> class with specific data.
        /// </summary>
        /// <param name="data">Data to be encoded.</param>
        public PdfUspsPicBarcode(string data) : base(data)
        {
        }

        /// <summary>
        /// Initialize default settings.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            allowedSymbols = "0123456789";
            // The data must have 21 or 29 digits; GetBarcodeText relies on these lengths for its
            // fixed groups.
            requiredLength = new int[] { 21, 29 };

            showCheckSum = true;
            enableCheckSum = true;
        }

        /// <summary>
        /// Return string which should be visible on barcode ( this barcodes support human readable version of encoded data ).
        /// Include spaces and a check digit in text beneath barcode visualization.
        /// </summary>
        /// <returns>Human readable text.</returns>
        protected override string GetBarcodeText()
        {
            string dataForChecksum = GetDataForChecksum();

            // A "91" prefix or the 21-digit form (22 characters once the check digit is
            // added) is shown in groups of 4,4,4,4,4,2.
            if (dataForChecksum.StartsWith("91") || dataForChecksum.Length == 22)
            {
                return dataForChecksum.Substring(0, 4) + " " +
                       dataForChecksum.Substring(4, 4) + " " +
                       dataForChecksum.Substring(8, 4) + " " +
                       dataForChecksum.Substring(12, 4) + " " +
                       dataForChecksum.Substring(16, 4) + " " +
                       dataForChecksum.Substring(20);
            }

            // The other form is read as 30 characters once the check digit is added, shown in
            // groups of 3,5,4,4,4,4,4,2. Shorter data would make Substring throw.
            return dataForChecksum.Substring(0, 3) + " " +
                   dataForChecksum.Substring(3, 5) + " " +
                   dataForChecksum.Substring(8, 4) + " " +
                   dataForChecksum.Substring(12, 4) + " " +
                   dataForChecksum.Substring(16, 4) + " " +
                   dataForChecksum.Substring(20, 4) + " " +
                   dataForChecksum.Substring(24, 4) + " " +
                   dataForChecksum.Substring(28);
        }

        /// <summary>
        /// Return data on which actual checksum computation should be performed.
        ///
        /// The data is followed by a mod 10 check digit. When the data starts with "420",
        /// the first 8 digits are left out of the check digit calculation.
        /// </summary>
        /// <returns>Data with its check digit.</returns>
        protected internal override string GetDataForChecksum()
        {
            string data = base.data;

            if (data.StartsWith("420"))
            {
                // The eight-character "420" prefix is left out only of the sum; the returned
                // string still contains it.
                data = data.Substring(8);
            }

            int oddCheckSum = 0;
            int evenCheckSum = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (i % 2 == 0)
                {
                    // Even positions from the left are weighted by 3 and odd positions by 1,
                    // whatever the data length.
                    evenCheckSum += 3 * (data[i] - '0');
                }
                else
                {
                    oddCheckSum += data[i] - '0';
                }
            }

            int checkSum = (oddCheckSum + evenCheckSum) % 10;
            // The outer % 10 turns a sum remainder of 0 into check digit 0 instead of 10. Example:
            // sum 47 gives (10 - 7) % 10 = 3.
            checkSum = (10 - checkSum) % 10;

            return base.data + (char)(checkSum + '0');
        }


        /// <summary>
        /// Return actual symbols ( with start, stop, check digits and special character ). 
        /// </summary>
        /// <returns>Barcode symbols</returns>
        protected override string GetBarcodeSymbols()
        {
            string startString = startSymbol != '\0' && showStartStopCharacters ? new string(startSymbol, 1) : "";
            string stopString = stopSymbol != '\0' && showStartStopCharacters ? new string(stopSymbol, 1) : "";
            // Special character emitted after the start symbol and before the data.
            string specialSymbol = new string('ð', 1);

            char[] checkSumSymbol = GetCheckSumSymbols();

            string dataForChecksum = GetDataForChecksum();
            // The mod 10 digit is already the last character of dataForChecksum; the Code 128
            // checksum symbol is added after it.
            dataForChecksum = startString + specialSymbol + GetDataToEncode(dataForChecksum) + checkSumSymbol[0] + stopString;

            return dataForChecksum;
        }

    }
}
