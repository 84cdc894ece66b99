using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// 
    /// Contains a concrete implementation of USPS horizontal bars barcode.
    /// Each data symbol is rendered as a horizontal bar, the bars are stacked vertically
    /// with one bar height of space between them.
    /// </summary>
    public class PdfUspsHorizontalBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode"/> class.
        /// </summary>
        public PdfUspsHorizontalBarcode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode"/> class with specific data.
        /// </summary>
        /// <param name="data">Data to be encoded.</param>
        public PdfUspsHorizontalBarcode(string data) : base(data)
        {
        }

        /// <summary>
        /// Initialize default symbols used in this type of barcodes.
        /// </summary>
        protected override void Initialize()
        {
            // Quiet zones are counted in xDimension units, so one unit is 9 points on every side.
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 1;

            // The stop symbol adds one element to the symbol string, so the number of bars equals
            // the number of data characters.
            stopSymbol = 'E';
            barcodeTextPosition = PdfBarcodeTextPosition.None;
            allowedSymbols = "1";

            // xDimension is the thickness of a bar and of the gap after it, while yDimension is
            // the length of each bar.
            xDimension = 9d;
            yDimension = 72d;

            intercharacterGapSize = 0d;

            SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 1 });
            SymbolTable['E'] = new BarcodeSymbol('E', 1, new byte[] { 1 });
        }

        /// <summary>
        /// Width of barcode is calculated from the bar length plus quiet zones.
        /// </summary>
        protected override double GetActualWidth()
        {
            // Bars lie horizontally, so the width is the bar length plus the left and right quiet
            // zones. With no font and quiet zones of 1, that is 72 + 2 * 9 = 90.
            double res = (yDimension + (QuietZoneTop + QuietZoneBottom) * xDimension);

            if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
                if (font != null)
                {
                    res += font.Size;
                }
            }

            return res;
        }

        /// <summary>
        /// Height of barcode is calculated based on formatted data.
        /// </summary>
        /// <returns>Height of barcode.</returns>
        protected override double GetActualHeight()
        {
            // Height comes from the barcode width in modules, because the modules are laid out
            // vertically.
            return GetBarcodeWidth() * xDimension;
        }

        /// <summary>
        /// Render barcode.
        /// </summary>
        protected internal override void Render()
        {
            string str = GetBarcodeSymbols();
            double actualWidth = GetActualWidth();

            // Do not render empty barcode.
            if (actualWidth == 0)
            {
                return;
            }

            double textHeight = 0;
            double textYOffset = 0;

            // Bars start after the left quiet zone, measured in xDimension units.
            double currentPositionX = left + QuietZoneLeft * xDimension;
            double currentPositionY = Top + QuietZoneTop * xDimension;

            double localWidth = Width;
            double localHeight = Height;

            string barcodeText = GetBarcodeText();

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                textHeight = font.GetTextWidth(barcodeText);
                textYOffset = font.Size;
            }

            //Preliminarily drawing a barcode background so as not to overlap barcode.
            if (backgroundColor != null)
            {
                // The background is painted before the bars so that it does not cover them.
                Painter.FillBar(left, Top, localWidth, localHeight, backgroundColor);
            }

            // Quiet zones are taken from the height before the text is placed, so the text area
            // excludes them.
            localHeight -= (QuietZoneTop + QuietZoneBottom) * xDimension;

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
                {
                    //it is necessary for PostNet barcode in order to make it similar to the source on POSTNET spec.
                    currentPositionY = currentPositionY + textYOffset + 1;
                }
            }
            for (int i = 0; i < str.Length; i++)
            {
                Painter.FillBar(currentPositionX, currentPositionY, yDimension, xDimension, barColor);
                // The step is two xDimension units: one for the bar and one for the gap of the
                // same size below it.
                currentPositionY += 2 * xDimension;
            }

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                PdfStringVerticalAlign textAlign =
                    barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded
                        ? PdfStringVerticalAlign.Top
                        : PdfStringVerticalAlign.Bottom;

                Painter.DrawText(barcodeText, font, left,
                    Top + QuietZoneTop * xDimension, actualWidth,
                    localHeight, textHeight, textAlign, textColor, backgroundColor);
            }
        }

        /// <summary>
        /// Return patterns of symbols (one bar symbol for each data character except the last) which will be actually rendered.
        /// </summary>
        /// <param name="originalData">Data to be encoded.</param>
        /// <returns>Data to be encoded.</returns>
        protected override string GetDataToEncode(string originalData)
        {
            // Produces one '1' per data character except the last, so the number of bars equals
            // the data length once the stop symbol is added. Empty data would pass -1 to PadLeft,
            // which throws.
            return "".PadLeft(originalData.Length - 1, '1');
        }
    }
}
