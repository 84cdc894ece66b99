/*
 * Holds the blank margin on each side of a barcode as four unchecked numbers. Pdf1DBarcode reads
 * them as module counts and multiplies them by XDimension. The owning barcode sets their defaults,
 * since this constructor leaves them at zero.
 */
namespace Mivoza.Pdf.Graphics
{
    public class PdfBarcodeQuietZones
    {
        private double left;
        protected double right;
        protected double top;
        protected double bottom;

        public PdfBarcodeQuietZones()
        {

        }

        public double Left
        {
            get { return left; }
            set { left = value; }
        }

        public double Right
        {
            get { return right; }
            set { right = value; }
        }

        public double Top
        {
            get { return top; }
            set { top = value; }
        }

        public double Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
    }
}
