using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Filtered sampling of a 1 bit image whose palette is black and white.
    /// </summary>
    internal class ResourceTable : PcitureManager
    {
        internal ResourceTable(PdfVisualImage image, PackageToken mapper, FilterWeightTable filter, byte[] palette, byte alpha)
            : base(image, mapper, filter, palette, alpha)
        {
        }

        internal override int ConnectBuilder(int x, int y)
        {
            x = x < 0 ? 0 : (x >= this.pathToken ? this.pathToken - 1 : x);
            y = y < 0 ? 0 : (y >= this.nextGenerator ? this.nextGenerator - 1 : y);
            int position = y * this.bytesPerRow + (x >> 3);
            if (position >= this.captionAvailable.Length)
            {
                return 0;
            }
            return (this.captionAvailable[position] >> (7 - (x & 7))) & 1;
        }
    }
}
