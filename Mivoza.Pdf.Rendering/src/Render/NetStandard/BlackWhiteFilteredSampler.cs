/*
 * Supplies the palette index of one source pixel from 1-bit packed rows to the shared filtered
 * sampler, after clamping the coordinates to the image edge.
 */
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Filtered sampling of a 1 bit image whose palette is black and white.
    /// </summary>
    internal class BlackWhiteFilteredSampler : PackedIndexFilteredSampler
    {
        internal BlackWhiteFilteredSampler(PdfVisualImage image, SpanMapper mapper, FilterWeightTable filter, byte[] palette, byte alpha)
            : base(image, mapper, filter, palette, alpha)
        {
        }

        internal override int GetPaletteIndex(int x, int y)
        {
            x = x < 0 ? 0 : (x >= this.width ? this.width - 1 : x);
            y = y < 0 ? 0 : (y >= this.height ? this.height - 1 : y);
            int position = y * this.bytesPerRow + (x >> 3);
            // A row that is cut short gives index 0 rather than an out-of-range read.
            if (position >= this.samples.Length)
            {
                return 0;
            }
            // Bits are read most significant first, so x = 10 reads byte 1 shifted right by 5.
            return (this.samples[position] >> (7 - (x & 7))) & 1;
        }
    }
}
