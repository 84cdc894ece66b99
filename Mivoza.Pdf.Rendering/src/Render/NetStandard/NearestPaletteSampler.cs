/*
 * Samples an indexed-colour image by nearest neighbour. For each pixel of a span, the mapper
 * yields a source position, which is clamped into the image and flipped vertically. It is then
 * turned into a palette index by GetPaletteIndex and read from a palette of four bytes per entry
 * in red, green, blue, alpha order. The result is packed into the int pixel as alpha, red, green,
 * blue. Without an override of GetPaletteIndex, every pixel takes the first palette entry.
 */
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class NearestPaletteSampler : ImageSampler
	{
		internal NearestPaletteSampler(PdfVisualImage image, SpanMapper mapper, byte[] palette, byte alpha) : base(image, mapper, alpha)
		{
			this.bytesPerPixel = 1;
			this.palette = palette;
		}

		internal virtual int GetPaletteIndex(int x, int y)
		{
			return 0;
		}

		internal override void SampleSpan(int[] pixels, int offset, int x, int y, int count)
		{
			this.mapper.BeginSpan((double)x + this.centreOffsetX, (double)y + this.centreOffsetY, count);
			int width = this.image.Width;
			int height = this.image.Height;
			do
			{
				int fixedX = 0;
				int fixedY = 0;
				this.mapper.GetPosition(ref fixedX, ref fixedY);
				// Positions are fixed point with 8 fractional bits, so shifting right by 8 keeps
				// the whole pixel: 896, which is 3.5, gives column 3.
				int column = fixedX >> 8;
				int row = fixedY >> 8;
				if (column < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				if (row < 0)
				{
					row = 0;
				}
				if (row >= height)
				{
					row = height - 1;
				}
				// Rows are flipped, so with height 10 a clamped row of 2 reads row 7. An index
				// outside the palette is clamped to the nearest entry, so a 12-byte palette allows
				// indices 0 to 2.
				int index = this.LimitPaletteIndex(this.GetPaletteIndex(column, this.image.Height - row - 1));
				pixels[offset] = (int)this.palette[4 * index + 3] << 24 | (int)this.palette[4 * index] << 16 | (int)this.palette[4 * index + 1] << 8 | (int)this.palette[4 * index + 2];
				offset++;
				this.mapper = SpanMapper.Advance(this.mapper);
				count--;
			}
			while (count > 0);
		}

		private int LimitPaletteIndex(int index)
		{
			int last = this.palette.Length / 4 - 1;
			if (index > last)
			{
				index = last;
			}
			if (index < 0)
			{
				index = 0;
			}
			return index;
		}

		private byte[] palette;
	}
}
