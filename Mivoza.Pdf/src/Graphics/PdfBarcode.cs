/*
 * Holds the state every barcode shares: position (left, Top), colors, data, quiet zones, module
 * width and bar height, and the Painter that draws onto Graphics. Sizing, validation and drawing
 * are virtual hooks that here return zero, accept any data or do nothing, so subclasses supply the
 * real layout. Setting Data runs ValidateData first and throws on a rejection, so the previous
 * data is kept. RenderBars and GetBarsArray let subclasses turn a bit pattern into run widths and
 * draw them.
 */
using System;

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    public abstract class PdfBarcode
    {
        protected double left;
        internal double Top;
        protected PdfColor backgroundColor;
        protected PdfColor barColor;
        protected PdfColor textColor;
        protected string data;
        internal BarcodePainter Painter;
        private PdfBarcodeQuietZones quietZones;
        protected double xDimension;
        protected double yDimension;

        public PdfBarcode()
        {
            // The defaults are a white background, black bars and text, a 0.864 module, a bar
            // height of 50 and quiet zones of 3 modules on every side.
            backgroundColor = new PdfRgbColor(255, 255, 255);
            barColor = new PdfRgbColor(0, 0, 0);
            textColor = new PdfRgbColor(0, 0, 0);
            Painter = new BarcodePainter();
            xDimension = 0.864;
            yDimension = 50;

            quietZones = new PdfBarcodeQuietZones();
            quietZones.Left = quietZones.Right = quietZones.Top = quietZones.Bottom = 3;
        }

        internal PdfGraphics Graphics
        {
            get { return Painter.Graphics; }
            set { Painter.Graphics = value; }
        }

        internal double QuietZoneLeft
        {
            get { return quietZones.Left; }
        }

        internal double QuietZoneRight
        {
            get { return quietZones.Right; }
        }

        internal double QuietZoneTop
        {
            get { return quietZones.Top; }
        }

        internal double QuietZoneBottom
        {
            get { return quietZones.Bottom; }
        }

        internal double X
        {
            get { return left; }
            set { left = value; }
        }

        internal double Y
        {
            get { return Top; }
            set { Top = value; }
        }

        /// <summary>
        /// Recomputed on every read, so it follows later changes to data, font or quiet zones.
        /// </summary>
        public double Width
        {
            get
            {
                return GetActualWidth();
            }
        }

        public double Height
        {
            get
            {
                return GetActualHeight();
            }
        }

        public PdfColor BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        public PdfColor BarColor
        {
            get { return barColor; }
            set { barColor = value; }
        }

        public PdfColor TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        public string Data
        {
            get { return data; }
            set
            {
                // ValidateData is virtual, so the subclass decides what is accepted; the value is
                // stored only after it passes.
                if (!ValidateData(value))
                {
                    throw new ArgumentOutOfRangeException("Data", "Unsupported characters in barcode data or invalid data length.");
                }

                data = value;
            }
        }

        public PdfBarcodeQuietZones QuietZones
        {
            get { return quietZones; }
        }

        public double XDimension
        {
            get { return xDimension; }
            set
            {
                // Zero and negative values are rejected, and positive values are stored unchanged.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("XDimension", "XDimension cannot be less than or equal to zero.");
                }

                xDimension = value;
            }
        }

        public virtual double YDimension
        {
            get { return yDimension; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("YDimension", "YDimension cannot be less than or equal to zero.");
                }

                yDimension = value;
            }
        }

        protected virtual void Initialize()
        {
        }

        protected virtual double GetActualWidth()
        {
            return 0;
        }

        protected virtual double GetActualHeight()
        {
            return 0;
        }

        protected internal virtual bool ValidateData(string rawData)
        {
            return true;
        }

        protected internal virtual void Render()
        {
        }

        internal virtual double RenderSymbol(char character, double x, double y, double barHeight, double barWidth)
        {
            return 0;
        }

        /// <summary>
        /// Treats runs alternately as bar and space, starting with a bar when evenIsBar is true,
        /// and draws only the bars. left advances by every run, and the return is the total width;
        /// for example, runs {2,1,3} at 0.5 give 3.
        /// </summary>
        protected internal double RenderBars(byte[] bars, double left, double top, double barWidth, double barHeight, Boolean evenIsBar)
        {
            double startX = left;
            Boolean barIsEven = evenIsBar;

            for (var i = 0; i < bars.Length; i++)
            {
                if (barIsEven)
                {
                    Painter.FillBar(left, top, bars[i] * barWidth, barHeight, barColor);
                }

                left += bars[i] * barWidth;
                barIsEven = !barIsEven;
            }

            return left - startX;
        }

        /// <summary>
        /// Turns the low bitCount bits of bitCode into lengths of runs of equal bits. It reads from
        /// bit 0 upward and fills the array from its end, so the run of the highest bits comes
        /// first, and a nonzero stopBarWidth becomes the last entry. For example, bitCode 3 (0011)
        /// with bitCount 4 and barCount 2 gives {2, 2}. barCount must equal the number of runs
        /// found; extra slots stay 0 at the front.
        /// </summary>
        protected internal byte[] GetBarsArray(int bitCode, byte bitCount, int barCount, byte stopBarWidth)
        {
            byte[] result = new byte[stopBarWidth > 0 ? barCount + 1 : barCount];

            int position = result.Length - 1;

            if (stopBarWidth > 0)
            {
                result[position] = stopBarWidth;
                position--;
            }

            byte currentBarWidth = 0;
            // Seeding lastBit with bit 0 makes the first bit extend a run instead of closing an
            // empty one.
            int lastBit = bitCode & 1;

            for (int i = 0; i < bitCount; i++)
            {
                int curBit = (bitCode >> i) & 1;

                if (curBit == lastBit)
                {
                    currentBarWidth++;
                }
                else
                {
                    result[position] = currentBarWidth;
                    position--;
                    currentBarWidth = 1;
                }

                lastBit = curBit;
            }

            result[position] = currentBarWidth;

            return result;
        }
    }
}
