/*
 * Packs a string of ASCII digits into DataMatrix codewords, two digits per codeword as 130 plus
 * their two-digit value. It throws PdfBarcodeException at the first non-digit, and null input
 * returns null.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    class DataMatrixNumericEncoder : DataMatrixEncoder
    {

        internal DataMatrixNumericEncoder() : base()
        {
        }

        internal override byte[] Encode(byte[] codewords)
        {
            if (codewords == null)
                return null;
            byte[] dataCodewords = codewords;
            // An odd count gets a leading '0' so the digits pair up: "123" becomes "0123" and
            // encodes as 131, 153, and reported positions then count the added zero.
            if (dataCodewords.Length % 2 == 1)
            {
                dataCodewords = new byte[codewords.Length + 1];
                dataCodewords[0] = 48;
                Array.Copy(codewords, 0, dataCodewords, 1, codewords.Length);
            }
            byte[] dataCharacters = new byte[dataCodewords.Length / 2];
            for (int i = 0; i < dataCharacters.Length; i++)
            {
                if (dataCodewords[2 * i] < 48 || dataCodewords[2 * i] > 57)
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i).ToString());
                if (dataCodewords[2 * i + 1] < 48 || dataCodewords[2 * i + 1] > 57)
                    throw new PdfBarcodeException("Data can not be encoded using DataMatrix Numeric encoding because it contains an invalid character in position " + (2 * i + 1).ToString());
                dataCharacters[i] = (byte)(((dataCodewords[2 * i] - 48) * 10) + (dataCodewords[2 * i + 1] - 48) + 130);
            }

            return dataCharacters;
        }
    }
}
