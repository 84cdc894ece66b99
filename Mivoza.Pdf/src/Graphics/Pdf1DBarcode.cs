/*
 * Lays out and draws one-dimensional barcodes from a per-character table of bar and space run
 * widths. A subclass's Initialize, which the constructor calls after setting defaults, fills that
 * table, the allowed data characters and the start and stop symbols, and the subclass may add
 * check characters through GetCheckSumSymbols. GetBarcodeSymbols builds the full string of symbols
 * to draw, GetBarcodeWidth measures it in modules, and Width, Height and Render scale modules by
 * xDimension. Render paints the background and draws each symbol left to right through
 * RenderSymbol with a gap after each one. It then draws the readable text from GetBarcodeText
 * through Painter.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public abstract class Pdf1DBarcode : PdfBarcode
    {
        /// <summary>
        /// Points trimmed from every drawn bar, half on each side; spaces and the distance each
        /// symbol advances do not change.
        /// </summary>
        protected double barWidthReduction;
        protected Boolean enableCheckSum;
        protected PdfFont font;
        protected PdfBarcodeTextPosition barcodeTextPosition;
        protected Boolean showCheckSum;
        protected Boolean showStartStopCharacters;
        /// <summary>
        /// Lengths the data may have; null accepts any length.
        /// </summary>
        protected int[] requiredLength;
        /// <summary>
        /// The value '\0' means no start symbol is added; stopSymbol follows the same rule.
        /// </summary>
        protected char startSymbol;
        protected char stopSymbol;
        /// <summary>
        /// Space placed between symbols, counted in modules (multiples of xDimension).
        /// </summary>
        protected double intercharacterGapSize;
        /// <summary>
        /// Characters accepted in Data; start, stop and check characters are added later and need
        /// not appear here.
        /// </summary>
        protected String allowedSymbols;
        internal Dictionary<char, BarcodeSymbol> SymbolTable;

        public Pdf1DBarcode()
        {
            enableCheckSum = false;
            xDimension = 0.864f;
            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            barcodeTextPosition = PdfBarcodeTextPosition.Bottom;
            showCheckSum = false;
            showStartStopCharacters = true;
            intercharacterGapSize = 1;
            // One-dimensional codes use 2 modules at left and right, while top and bottom keep the
            // base default of 3.
            QuietZones.Left = QuietZones.Right = 2;
            requiredLength = null;
            startSymbol = '\0';
            stopSymbol = '\0';
            allowedSymbols = "";
            SymbolTable = new Dictionary<char, BarcodeSymbol>();
            barWidthReduction = 0;

            // Runs last so a subclass's Initialize overrides these defaults; for example, Code 11
            // turns the checksum on. It runs before the subclass constructor body.
            Initialize();
        }

        /// <summary>
        /// Chaining to this() lets Initialize set allowedSymbols before Data is validated against
        /// it.
        /// </summary>
        public Pdf1DBarcode(string data) : this()
        {
            Data = data;
        }

        public double BarWidthReduction
        {
            get { return barWidthReduction; }
            set { barWidthReduction = value; }
        }

        public Boolean EnableCheckSum
        {
            get { return enableCheckSum; }
            set { enableCheckSum = value; }
        }

        public PdfFont Font
        {
            get { return font; }
            set { font = value; }
        }

        public PdfBarcodeTextPosition BarcodeTextPosition
        {
            get { return barcodeTextPosition; }
            set { barcodeTextPosition = value; }
        }

        public Boolean ShowCheckSum
        {
            get { return showCheckSum; }
            set { showCheckSum = value; }
        }

        internal int[] RequiredLength
        {
            get { return requiredLength; }
            set { requiredLength = value; }
        }

        internal char StartSymbol
        {
            get { return startSymbol; }
            set { startSymbol = value; }
        }

        internal char StopSymbol
        {
            get { return stopSymbol; }
            set { stopSymbol = value; }
        }

        internal double IntercharacterGapSize
        {
            get { return intercharacterGapSize; }
            set { intercharacterGapSize = value; }
        }

        internal string AllowedSymbols
        {
            get { return this.allowedSymbols; }
            set { this.allowedSymbols = value; }
        }

        internal Dictionary<char, BarcodeSymbol> Symbols
        {
            get { return this.SymbolTable; }
            set { this.SymbolTable = value; }
        }

        protected override void Initialize()
        {
        }

        protected override double GetActualWidth()
        {
            return GetBarcodeWidth() * xDimension;
        }

        protected override double GetActualHeight()
        {
            // Quiet zones are in modules, so they are scaled by xDimension. With defaults this
            // gives 50 + (3 + 3) × 0.864 = 55.184, and Top or Bottom text adds the font size 10
            // for 65.184; embedded text positions add nothing.
            double result = yDimension + (QuietZoneTop + QuietZoneBottom) * xDimension;

            if ((barcodeTextPosition == PdfBarcodeTextPosition.Top) || (barcodeTextPosition == PdfBarcodeTextPosition.Bottom))
            {
                if (font != null)
                {
                    result += font.Size;
                }
            }

            return result;
        }

        /// <summary>
        /// Null or empty data passes. Otherwise every character must appear in allowedSymbols, and
        /// when requiredLength is set the length must equal one of its entries.
        /// </summary>
        protected internal override bool ValidateData(string rawData)
        {
            // check for empty data
            if (rawData == null || rawData.Length == 0)
                return true;


            // check data
            for (int i = 0; i < rawData.Length; i++)
            {
                if (allowedSymbols.IndexOf(rawData[i]) == -1)
                {
                    return false;
                }
            }

            // check for required data length rawData.Length
            if (requiredLength != null)
            {
                for (int i = 0; i < requiredLength.Length; i++)
                {
                    if (rawData.Length == requiredLength[i])
                        return true;
                }

                return false;
            }

            return true;
        }

        protected internal override void Render()
        {
            string strToEncode = GetBarcodeSymbols();

            // The width is zero when, for example, no symbols remain and both side quiet zones are
            // zero; then nothing is drawn.
            double barcodeWidth = GetBarcodeWidth() * xDimension;

            // can't render unsupported barcode
            if (barcodeWidth == 0)
                return;

            double textHeight = 0.0;
            double textPadding = 0.0;
            double height = this.Height;
            double width = this.Width;

            double qbarTopMargin = Top + QuietZoneTop * xDimension;

            String barText = GetBarcodeText();

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                textHeight = font.GetTextWidth(barText);
                // The font size is the band reserved above or below the bars for text.
                textPadding = font.Size;
            }

            // The background fills the whole Width × Height box, quiet zones included, before bars
            // or text.
            if (backgroundColor != null)
            {
                this.Painter.FillBar(left, Top, width, height, backgroundColor);
            }

            // From here on, height is the area inside the top and bottom quiet zones; with
            // defaults, 65.184 − 5.184 = 60.
            height -= (QuietZoneTop + QuietZoneBottom) * xDimension;

            double barHeight = height;

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if ((barcodeTextPosition == PdfBarcodeTextPosition.Top) || (barcodeTextPosition == PdfBarcodeTextPosition.Bottom))
                {
                    // Separate text leaves the bars the rest of the height minus one point, 60 −
                    // 10 − 1 = 49 by default; embedded positions keep the full height, so the text
                    // is drawn over the bars.
                    barHeight = height - textPadding - 1;

                    if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
                    {
                        // Text on top pushes the bars down by the same band so the text sits above
                        // them.
                        qbarTopMargin = qbarTopMargin + textPadding + 1;
                    }
                }
            }

            // nextX is measured from left; RenderSymbol adds left when it draws.
            double nextX = QuietZoneLeft * xDimension;

            for (int i = 0; i < strToEncode.Length; i++)
            {
                double ret = RenderSymbol(strToEncode[i], nextX, qbarTopMargin, barHeight, xDimension);
                nextX = nextX + ret + IntercharacterGapSize * xDimension;
            }

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                double textAreaTop = Top + QuietZoneTop * xDimension;
                PdfStringVerticalAlign verticalAlign = (((barcodeTextPosition == PdfBarcodeTextPosition.Top) || (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)) ?
                    PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);

                // The text box spans the barcode width, side quiet zones included, and the inner
                // height; the alignment places the text at its top or bottom edge.
                this.Painter.DrawText(barText, font, left, textAreaTop, barcodeWidth, height, textHeight, verticalAlign, textColor, backgroundColor);
            }
        }

        /// <summary>
        /// Draws one symbol from its run widths: even indexes are bars and odd indexes are spaces,
        /// each scaled by barWidth. x is relative to left, and the return value is the advance in
        /// points; for example, Code 11 '0' {1,1,1,1,2} at 0.864 advances 5.184. The dictionary
        /// indexer throws KeyNotFoundException for a character not in SymbolTable.
        /// </summary>
        internal override double RenderSymbol(char character, double x, double y, double barHeight, double barWidth)
        {
            BarcodeSymbol symbol = SymbolTable[character];

            double startX = x;
            x = left + x;

            if (symbol != null)
            {
                for (int j = 0; j < symbol.RunWidths.Length; j++)
                {
                    if (j % 2 == 0)
                    {
                        // code bar
                        if ((symbol.RunWidths[j] * barWidth) - barWidthReduction > 0)
                            this.Painter.FillBar(x + barWidthReduction / 2, y, symbol.RunWidths[j] * barWidth - barWidthReduction, barHeight, barColor);
                    }

                    x += (symbol.RunWidths[j] * barWidth);
                }
            }

            return (x - left - startX);
        }

        /// <summary>
        /// Width in modules is the plain sum of runs (GetWidth with ratio 1); characters not in the
        /// table count as 0.
        /// </summary>
        internal virtual double GetSymbolWidth(char character)
        {
            double result = 0;

            if (SymbolTable.ContainsKey(character))
            {
                result = SymbolTable[character].GetWidth(1);
            }

            return result;
        }

        /// <summary>
        /// Width in modules is the left quiet zone, plus each symbol, plus one gap between
        /// neighbours, plus the right quiet zone. Codabar "12" becomes "A12B": 2 + 10 + 9 + 9 + 10
        /// + 3 gaps + 2 = 45 modules, which is 38.88 points at 0.864.
        /// </summary>
        protected internal virtual double GetBarcodeWidth()
        {
            double result = QuietZoneLeft;
            string strToEncode = GetBarcodeSymbols();

            for (int i = 0; i < strToEncode.Length; i++)
            {
                result += GetSymbolWidth(strToEncode[i]);

                if (i != strToEncode.Length - 1)
                {
                    result += intercharacterGapSize;
                }
            }

            result += QuietZoneRight;

            return result;
        }

        /// <summary>
        /// Scans the table for a symbol whose numeric value matches and returns its character, or
        /// '\0' when none does. When several symbols share a value (Code 11 gives both '0' and '*'
        /// the value 0), the first one met while enumerating the dictionary is returned.
        /// </summary>
        protected char GetSymbolByValue(int checkValue)
        {
            foreach (KeyValuePair<char, BarcodeSymbol> pair in SymbolTable)
            {
                if (pair.Value.Value == checkValue)
                {
                    return pair.Value.Character;
                }
            }

            return '\0';
        }

        /// <summary>
        /// Null here means no check characters; subclasses return them in the order they are
        /// encoded.
        /// </summary>
        protected internal virtual char[] GetCheckSumSymbols()
        {
            return null;
        }

        /// <summary>
        /// Any check characters are always encoded in the bars, while showCheckSum affects only the
        /// text. Start and stop symbols are dropped when they are '\0' or when
        /// showStartStopCharacters is false.
        /// </summary>
        protected virtual string GetBarcodeSymbols()
        {
            String result;

            char[] checkSumSymbols = null;
            String checkSumString = "";

            checkSumSymbols = GetCheckSumSymbols();

            if (checkSumSymbols != null)
            {
                for (int i = 0; i < checkSumSymbols.Length; i++)
                {
                    checkSumString = checkSumString + checkSumSymbols[i];
                }
            }


            String startSequence = (startSymbol == '\0' || !showStartStopCharacters) ? "" : new string(startSymbol, 1);
            String stopSequence = (stopSymbol == '\0' || !showStartStopCharacters) ? "" : new string(stopSymbol, 1);

            result = startSequence + GetDataToEncode(data) + checkSumString + stopSequence;
            return result;
        }

        protected virtual String GetBarcodeText()
        {
            // The readable text starts from the raw data and never shows start or stop symbols.
            String result = data;
            char[] checkSumSymbols = null;

            checkSumSymbols = GetCheckSumSymbols();

            if (showCheckSum && checkSumSymbols != null)
            {
                for (int i = 0; i < checkSumSymbols.Length; i++)
                {
                    result = result + checkSumSymbols[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Lets subclasses transform the data before encoding; the text still uses the raw data.
        /// </summary>
        protected virtual String GetDataToEncode(String originalData)
        {
            return originalData;
        }
    }
}
