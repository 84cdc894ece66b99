/*
 * Describes one barcode character as the character itself, a numeric value used in check-digit
 * arithmetic, and run widths that Pdf1DBarcode draws alternately as bar and space, starting with a
 * bar. GetWidth reports the width in modules, and PostalBarcodeSymbol replaces that rule with a
 * fixed count per run.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class BarcodeSymbol
    {
        protected char character;
        protected int value;
        protected byte[] runWidths;

        internal BarcodeSymbol()
        {

        }

        internal BarcodeSymbol(char symbol, int symbolValue, params byte[] widths)
        {
            this.character = symbol;
            this.value = symbolValue;
            this.runWidths = widths;
        }

        internal char Character
        {
            get { return this.character; }
            set { this.character = value; }
        }

        internal int Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        internal byte[] RunWidths
        {
            get { return this.runWidths; }
            set { this.runWidths = value; }
        }

        /// <summary>
        /// With ratio 1 the runs are summed. Otherwise each run wider than 1 counts as widthRatio
        /// and every other run counts as 1. For {1,1,2,2,1}, ratio 1 gives 7 and ratio 3 gives 9;
        /// null runs give 0.
        /// </summary>
        internal virtual double GetWidth(double widthRatio)
        {
            double result = 0.0;
            double width = 1;

            if (this.runWidths != null)
            {
                if (widthRatio == 1)
                {
                    for (int i = 0; i < this.runWidths.Length; i++)
                    {
                        result += this.runWidths[i];
                    }
                }
                else
                {
                    for (int i = 0; i < this.runWidths.Length; i++)
                    {
                        if (this.runWidths[i] > 0x1)
                        {
                            result += widthRatio * width;
                        }
                        else
                        {
                            result += width;
                        }
                    }
                }
            }
            return result;
        }
    }

    internal class PostalBarcodeSymbol : BarcodeSymbol
    {
        internal PostalBarcodeSymbol()
        {

        }

        internal PostalBarcodeSymbol(char symbol, int symbolValue, byte[] widths) :
            base(symbol, symbolValue, widths)
        {

        }

        internal override double GetWidth(double widthRatio)
        {
            double result = 0;

            if (runWidths != null)
            {
                // Each run counts as one unit with one unit between neighbours, so 5 runs give 9
                // whatever the stored widths are.
                result = 2 * this.runWidths.Length - 1;
            }
            return result;
        }
    }
}
