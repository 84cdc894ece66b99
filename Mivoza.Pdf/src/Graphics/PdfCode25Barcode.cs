/*
 * Draws a Code 2 of 5 barcode as alternating bars and spaces, where each run is narrow or wide and
 * a wide run spans WideToNarrowRatio narrow widths. Initialize sets a digits-only alphabet, the
 * start and stop symbols and a default ratio of 3, and fills SymbolTable with one run pattern per
 * symbol. GetSymbolWidth and RenderSymbol both read the same pattern and ratio, so a measured
 * width matches the drawn width. GetCheckSumSymbols produces one check digit from the data using
 * alternating weights of 3 and 1 counted from the right.
 */
using Mivoza.Pdf.NetStandard;
using Codeword = Mivoza.Pdf.NetStandard.BarcodeSymbol;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents Code 2 of 5 barcode.
    /// </summary>
    public class PdfCode25Barcode : Pdf1DBarcode
    {
        #region Variable declarations

        /// <summary>
        /// The wide-to-narrow ratio.
        /// </summary>
        protected double wideToNarrowRatio;

        #endregion Variable declarations

        /// <summary>
        /// Initializes new instance of <see cref="PdfCode25Barcode" /> class.
        /// </summary>
        public PdfCode25Barcode()
        {
        }

        /// <summary>
        /// Initializes new instance of <see cref="PdfCode25Barcode" /> class with specified data.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfCode25Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Gets or sets the ratio between wide and narrow character width. Default value is 3.
        /// </summary>
        /// <value>The ratio value.</value>
        public double WideToNarrowRatio
        {
            get
            {
                return wideToNarrowRatio;
            }
            // The value is stored as given and is used directly as the wide-run multiplier in both
            // GetSymbolWidth and RenderSymbol.
            set
            {
                wideToNarrowRatio = value;
            }
        }

        /// <summary>
        /// Initializes barcode.
        /// </summary>
        protected override void Initialize()
        {
            startSymbol = '\xFE';
            stopSymbol = '\xFF';
            allowedSymbols = "0123456789";
            // The default ratio is set here, so it applies whenever Initialize runs.
            wideToNarrowRatio = 3;

            // Symbols
            SymbolTable['0'] = new Codeword('0', 0, new byte[] { 1, 1, 1, 1, 3, 1, 3, 1, 1 });
            SymbolTable['1'] = new Codeword('1', 1, new byte[] { 3, 1, 1, 1, 1, 1, 1, 1, 3 });
            SymbolTable['2'] = new Codeword('2', 2, new byte[] { 1, 1, 3, 1, 1, 1, 1, 1, 3 });
            SymbolTable['3'] = new Codeword('3', 3, new byte[] { 3, 1, 3, 1, 1, 1, 1, 1, 1 });
            SymbolTable['4'] = new Codeword('4', 4, new byte[] { 1, 1, 1, 1, 3, 1, 1, 1, 3 });
            SymbolTable['5'] = new Codeword('5', 5, new byte[] { 3, 1, 1, 1, 3, 1, 1, 1, 1 });
            SymbolTable['6'] = new Codeword('6', 6, new byte[] { 1, 1, 3, 1, 3, 1, 1, 1, 1 });
            SymbolTable['7'] = new Codeword('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 3, 1, 3 });
            SymbolTable['8'] = new Codeword('8', 8, new byte[] { 3, 1, 1, 1, 1, 1, 3, 1, 1 });
            SymbolTable['9'] = new Codeword('9', 9, new byte[] { 1, 1, 3, 1, 1, 1, 3, 1, 1 });
            // The start and stop symbols both carry value 0 and have five runs each; they take no
            // part in the check digit.
            SymbolTable['\xFE'] = new Codeword('\xFE', 0, new byte[] { 3, 1, 3, 1, 1 });
            SymbolTable['\xFF'] = new Codeword('\xFF', 0, new byte[] { 3, 1, 1, 1, 3 });
        }

        /// <summary>
        /// Gets the check-sum symbols characters array.
        /// </summary>
        /// <returns>The check-sum symbols characters array.</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (enableCheckSum)
            {
                char[] result = new char[1];

                int sum = 0;
                // The rightmost digit gets weight 3, the next gets 1, and the weights keep
                // alternating leftward.
                bool isEvenCountedFromRightToLeft = true;

                for (int i = data.Length - 1; i >= 0; i--)
                {
                    int coefficient = isEvenCountedFromRightToLeft ? 3 : 1;
                    // Subtracting 48, the character code of '0', turns an ASCII digit into its
                    // numeric value.
                    int currentChar = data[i] - 48;
                    sum = sum + currentChar * coefficient;
                    isEvenCountedFromRightToLeft = !isEvenCountedFromRightToLeft;
                }

                // For "123": 3×3 + 2×1 + 1×3 = 14, and 10 − 4 = 6, so the check digit is '6'. A
                // sum ending in 0 gives '0' rather than 10.
                if (sum % 10 == 0)
                {
                    result[0] = '0';
                }
                else
                {
                    result[0] = (char)(48 + 10 - sum % 10);
                }

                return result;
            }

            return null;
        }

        internal override double GetSymbolWidth(char symbol)
        {
            Codeword component = SymbolTable[symbol];
            // An unknown symbol measures zero width, which matches the zero advance RenderSymbol
            // returns for it.
            if (component == null)
            {
                return 0;
            }

            // The width depends on the current ratio, so it must agree with the advance computed
            // in RenderSymbol.
            return component.GetWidth(wideToNarrowRatio);
        }

        internal override double RenderSymbol(char symbol, double x, double y, double height, double narrowWidth)
        {
            Codeword component = SymbolTable[symbol];
            double startPosition = x;
            // The drawing starts offset by left, but the return value subtracts it again, so
            // callers get only the symbol's own advance.
            x += left;

            if (component != null)
            {
                for (int i = 0; i < component.RunWidths.Length; i++)
                {
                    // Even indices are bars and odd indices are spaces, so every pattern starts
                    // and ends with a bar.
                    if (i % 2 == 0)
                    {
                        // Any run greater than 1 is drawn as wide; its exact value does not
                        // matter, only the ratio does.
                        if (component.RunWidths[i] > 1)
                        {
                            // The bar is narrowed by barWidthReduction and shifted by half of it,
                            // so it stays centred in its slot while x still advances by the full
                            // slot width.
                            Painter.FillBar(x + barWidthReduction / 2, y, narrowWidth * wideToNarrowRatio - barWidthReduction, height, barColor);
                            x += narrowWidth * wideToNarrowRatio;
                        }
                        else
                        {
                            Painter.FillBar(x + barWidthReduction / 2, y, narrowWidth - barWidthReduction, height, barColor);
                            x += narrowWidth;
                        }
                    }
                    else
                    {
                        // Spaces only advance x; they use the same narrow or wide widths as bars.
                        if (component.RunWidths[i] > 1)
                        {
                            x += narrowWidth * wideToNarrowRatio;
                        }
                        else
                        {
                            x += narrowWidth;
                        }
                    }
                }
            }

            // With a narrow width of 1 and a ratio of 3, symbol '0' (seven narrow runs and two
            // wide runs) advances 7 + 2×3 = 13.
            return x - left - startPosition;
        }
    }
}
