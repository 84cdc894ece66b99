/*
 * Fills a run of output pixels from a palette-indexed image using bilinear filtering. For each
 * pixel, the span mapper gives a fixed-point source position. The four texels around it are looked
 * up through GetPaletteIndex, and each index is clamped into the palette. Their four-byte palette
 * entries are then blended by area weights. The mapper is started once per span and replaced by
 * its advanced copy after every pixel.
 */
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class BilinearPaletteSampler : ImageSampler
	{
		internal BilinearPaletteSampler(PdfVisualImage image, SpanMapper mapper, byte[] palette, byte alpha) : base(image, mapper, alpha)
		{
			this.bytesPerPixel = 1;
			this.palette = palette;
		}

		internal virtual int GetPaletteIndex(int x, int y)
		{
			return 0;
		}

		/// <summary>
		/// The loop body runs before its test, so count should be at least 1; a count of 0 still
		/// writes one pixel at offset.
		/// </summary>
		internal override void SampleSpan(int[] pixels, int offset, int x, int y, int count)
		{
			this.mapper.BeginSpan((double)x + this.centreOffsetX, (double)y + this.centreOffsetY, count);
			int width = this.image.Width;
			int height = this.image.Height;
			int[] sum = new int[4];
			do
			{
				int fractionX = 0;
				int fractionY = 0;
				this.mapper.GetPosition(ref fractionX, ref fractionY);
				fractionX -= this.fixedCentreOffsetX;
				fractionY -= this.fixedCentreOffsetY;
				// Positions carry 8 fraction bits: 448 (0x1C0) gives texel 1 and fraction 192, so
				// the left column weighs 64/256 and the right 192/256.
				int left = fractionX >> 8;
				int top = fractionY >> 8;
				// Starting each sum at 32768, half of the 65536 total weight, rounds every channel
				// to nearest when it is shifted right by 16.
				sum[0] = (sum[1] = (sum[2] = (sum[3] = 32768)));
				fractionX &= 255;
				fractionY &= 255;
				int column = left;
				if (column < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				int row = top;
				if (row < 0)
				{
					row = 0;
				}
				if (row >= height)
				{
					row = height - 1;
				}
				// Neighbours past an edge reuse the border texel, and the row is mirrored as
				// Height - row - 1 before the lookup.
				int index = this.LimitPaletteIndex(this.GetPaletteIndex(column, this.image.Height - row - 1));
				int weight = (256 - fractionX) * (256 - fractionY);
				sum[0] += weight * (int)this.palette[4 * index];
				sum[1] += weight * (int)this.palette[4 * index + 1];
				sum[2] += weight * (int)this.palette[4 * index + 2];
				sum[3] += weight * (int)this.palette[4 * index + 3];
				if ((column = left + 1) < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				index = this.LimitPaletteIndex(this.GetPaletteIndex(column, this.image.Height - row - 1));
				weight = fractionX * (256 - fractionY);
				sum[0] += weight * (int)this.palette[4 * index];
				sum[1] += weight * (int)this.palette[4 * index + 1];
				sum[2] += weight * (int)this.palette[4 * index + 2];
				sum[3] += weight * (int)this.palette[4 * index + 3];
				if ((column = left) < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				if ((row = top + 1) < 0)
				{
					row = 0;
				}
				if (row >= height)
				{
					row = height - 1;
				}
				if (row >= height)
				{
					row = height - 1;
				}
				index = this.LimitPaletteIndex(this.GetPaletteIndex(column, this.image.Height - row - 1));
				weight = (256 - fractionX) * fractionY;
				sum[0] += weight * (int)this.palette[4 * index];
				sum[1] += weight * (int)this.palette[4 * index + 1];
				sum[2] += weight * (int)this.palette[4 * index + 2];
				sum[3] += weight * (int)this.palette[4 * index + 3];
				if ((column = left + 1) < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				index = this.LimitPaletteIndex(this.GetPaletteIndex(column, this.image.Height - row - 1));
				weight = fractionX * fractionY;
				sum[0] += weight * (int)this.palette[4 * index];
				sum[1] += weight * (int)this.palette[4 * index + 1];
				sum[2] += weight * (int)this.palette[4 * index + 2];
				sum[3] += weight * (int)this.palette[4 * index + 3];
				// Alpha becomes (a * alpha + 255) >> 8, so a = 255 with alpha = 255 stays 255; the
				// other three sums fill bits 16, 8 and 0.
				pixels[offset] = 255 + (sum[3] >> 16) * (int)this.alpha >> 8 << 24 | sum[0] >> 16 << 16 | sum[1] >> 16 << 8 | sum[2] >> 16;
				offset++;
				this.mapper = SpanMapper.Advance(this.mapper);
				count--;
			}
			while (count > 0);
		}

		/// <summary>
		/// Clamps into 0..Length/4-1: with an 8-entry palette, 9 becomes 7 and -2 becomes 0.
		/// </summary>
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
