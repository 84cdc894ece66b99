/*
 * Sets up Code 11 on Pdf1DBarcode, with digits and '-' as data and '*' as both start and stop.
 * Each symbol has five runs (three bars and two spaces), and symbol values 0 to 10 feed the check
 * digits. Check characters are on by default. GetCheckSumSymbols returns C alone, or C and K when
 * the data plus C has at least ten characters, and Pdf1DBarcode encodes them before the stop
 * symbol.
 */
using System;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public class PdfCode11Barcode : Pdf1DBarcode
    {
        public PdfCode11Barcode()
        {

        }

        public PdfCode11Barcode(String data) : base(data)
        {

        }

        protected override void Initialize()
        {
            startSymbol = '*';
            stopSymbol = '*';
            allowedSymbols = "0123456789-";
            // Overrides the base default of false, since Initialize runs after the defaults are
            // set.
            enableCheckSum = true;

            SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 2 });
            SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 2 });
            SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 1, 2 });
            SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 1 });
            SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 2, 1, 2 });
            SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 1 });
            SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 2, 2 });
            SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 2, 1, 1, 1, 1 });
            SymbolTable['-'] = new BarcodeSymbol('-', 10, new byte[] { 1, 1, 2, 1, 1 });
            // '*' shares the value 0 with '0' and is not accepted as data.
            SymbolTable['*'] = new BarcodeSymbol('*', 0, new byte[] { 1, 1, 2, 2, 1 });
        }

        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char C = '\0';
                char K = '\0';

                // Calculate the C character. Give it to the data string
                // then recalculate C and K.
                int value = 0;
                string dataWithCheckSum = this.data;
                int length = dataWithCheckSum.Length;
                int position;

                for (position = 0; position < length; position++)
                {
                    // Weights run 1 to 10 counting from the right end and then repeat, so the last
                    // data character has weight 1. For "123" the sum is 1×3 + 2×2 + 3×1 = 10, and
                    // 10 mod 11 gives '-'.
                    int multiplier = (length - position) % 10;

                    if (multiplier == 0)
                    {
                        multiplier = 10;
                    }

                    BarcodeSymbol symbol = SymbolTable[dataWithCheckSum[position]];

                    if (symbol != null)
                    {
                        value += symbol.Value * multiplier;
                    }
                        
                }

                value %= 11;

                C = GetSymbolByValue(value);

                if (C != '\0')
                {
                    // C is appended before K is computed, so K covers both the data and C.
                    dataWithCheckSum += C.ToString();
                }

                // K is added only when the data plus C has ten or more characters, that is nine or
                // more data characters; its weights run 1 to 9 from the right.
                if (dataWithCheckSum.Length >= 10)
                {
                    value = 0;
                    length = dataWithCheckSum.Length;

                    for (position = 0; position < length; position++)
                    {
                        int multiplier = (length - position) % 9;

                        if (multiplier == 0)
                        {
                            multiplier = 9;
                        }

                        BarcodeSymbol symbol = SymbolTable[dataWithCheckSum[position]];

                        if (symbol != null)
                        {
                            value += symbol.Value * multiplier;
                        }
                    }

                    value %= 11;

                    K = GetSymbolByValue(value);
                }

                // The result lists C and then K, matching the order they are encoded before the
                // stop symbol.
                int numberOfCheckSumSymbols = 1;
                if (K != '\0')
                {
                    numberOfCheckSumSymbols++;
                }

                char[] result = new char[numberOfCheckSumSymbols];

                result[0] = C;
                if (K != '\0')
                {
                    result[1] = K;
                }

                return result;
            }

            return null;
        }
    }
}
