/*
 * Supplies palette indices unpacked from 1, 2 or 4 bit samples to the filtered palette sampler,
 * clamping coordinates to the image edge.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Filtered sampling of an image of packed 1, 2 or 4 bit palette indices; rows are padded to
    /// whole bytes and pixels start at the high bits.
    /// </summary>
    internal class PackedIndexFilteredSampler : FilteredPaletteSampler
    {
        internal PackedIndexFilteredSampler(PdfVisualImage image, SpanMapper mapper, FilterWeightTable filter, byte[] palette, byte alpha)
            : base(image, mapper, filter, palette, alpha)
        {
            this.bitsPerComponent = image.BitsPerComponent;
            this.mask = (1 << this.bitsPerComponent) - 1;
            // Width 10 at 2 bits takes (20 + 7) / 8 = 3 bytes a row.
            this.bytesPerRow = (image.Width * this.bitsPerComponent + 7) / 8;
        }

        internal override int GetPaletteIndex(int x, int y)
        {
            // Coordinates outside the image take the nearest edge pixel, so filter taps beyond the
            // border repeat it.
            if (x < 0)
            {
                x = 0;
            }
            if (x >= this.width)
            {
                x = this.width - 1;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (y >= this.height)
            {
                y = this.height - 1;
            }
            int bit = x * this.bitsPerComponent;
            int position = y * this.bytesPerRow + bit / 8;
            if (position < 0 || position >= this.samples.Length)
            {
                return 0;
            }
            // For 2 bits and x = 5, bit 10 lies in byte 1 and the shift is 8 - 2 - 2 = 4, so the
            // fifth and sixth highest bits of that byte are returned.
            return this.samples[position] >> (8 - bit % 8 - this.bitsPerComponent) & this.mask;
        }

        protected int bitsPerComponent;

        protected int mask;

        protected int bytesPerRow;
    }
}
