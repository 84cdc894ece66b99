/*
 * Converts a paper size given in whole millimetres into a size in units of 72 per inch, stored as
 * PixelSize next to the original millimetre values.
 */
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Windows.Controls;
using Cyrinor.PDF;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Markup;

namespace Cyrinor.PDF
{
    internal class PDFPaperDimension
    {
        private SizeF pixelSize;
        private int widthInMm;
        private int heigthInMm;

        public SizeF PixelSize
        {
            get
            {
                return this.pixelSize;
            }

            set
            {
                this.pixelSize = value;
            }
        }

        public int WidthInMm
        {
            get
            {
                return this.widthInMm;
            }
        }

        public int HeightInMm
        {
            get
            {
                return this.heigthInMm;
            }
        }

        public double PixelInOneMm
        {
            get
            {
                // Equals 72 / 25.4, the same factor the constructor applies in two steps, though
                // the constructor does not read this property.
                return 2.834645669291339;
            }
        }

        public PDFPaperDimension(int WidthMm, int HeightMm)
        {
            this.widthInMm = WidthMm;
            this.heigthInMm = HeightMm;

            // Millimetres become inches, then 72 units per inch; 210 x 297 mm gives about 595.28 x
            // 841.89.
            double heigth = (double)this.heigthInMm / 25.4;
            double with = (double)this.widthInMm / 25.4;

            double pixelHeigth = heigth * 72;
            double pixelWidth = with * 72;

            this.pixelSize = new SizeF((float)pixelWidth, (float)pixelHeigth);
        }
    }
}
