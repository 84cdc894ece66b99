/*
 * Resamples a one-byte-per-pixel indexed image into ARGB device pixels. Each output pixel is a
 * weighted average of palette colours over a filter footprint whose size and weight steps come
 * from FilteringSampler.PrepareSampling.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class FilteredPaletteSampler : FilteringSampler
	{
		internal FilteredPaletteSampler(PdfVisualImage image, SpanMapper mapper, FilterWeightTable filter, byte[] palette, byte alpha) : base(image, mapper, filter, alpha)
		{
			this.bytesPerPixel = 1;
			this.palette = palette;
			this.width = image.Width;
			this.height = image.Height;
			this.samples = ((PdfImageStream)image.ImageStream).Strips[0];
		}

		/// <summary>
		/// Subclasses override this to read the index at column x, row y. The base returns 0, so
		/// every pixel takes the first palette entry.
		/// </summary>
		internal virtual int GetPaletteIndex(int x, int y)
		{
			return 0;
		}

		internal virtual void AllocateAssistant(int x, int y, int count, int offset, byte[] buffer)
		{
		}

		internal override void SampleSpan(int[] pixels, int offset, int x, int y, int count)
		{
			this.mapper.BeginSpan((double)x + this.centreOffsetX, (double)y + this.centreOffsetY, count);
			int[] sum = new int[4];
			int index = 0;
			uint scale = this.filter.Diameter;
			int limit = (int)(256U * scale);
			// This is half the footprint in 8.8 fixed point, so taps start left of and above the
			// centre. Diameter 4 with radiusX 256 gives 512, which is two pixels.
			int shiftX = (int)scale * this.radiusX >> 1;
			int shiftY = (int)scale * this.radiusY >> 1;
			short[] weights = this.filter.Weights;
			do
			{
				this.mapper.GetPosition(ref x, ref y);
				x += this.fixedCentreOffsetX - shiftX;
				y += this.fixedCentreOffsetY - shiftY;
				sum[0] = (sum[1] = (sum[2] = (sum[3] = 8192)));
				int row = y >> 8;
				int weightY = (255 - (y & 255)) * this.weightStepY >> 8;
				int total = 0;
				int column = x >> 8;
				// With weightStepX 256 and a zero fraction, positions 255, 511, 767 and 1023 are
				// used before reaching limit 1024 at Diameter 4, so four columns are read.
				int weightX = (255 - (x & 255)) * this.weightStepX >> 8;
				int startWeightX = weightX;
				// Rows are flipped, so mapper row 0 reads image row height - 1.
				index = this.LimitPaletteIndex(this.GetPaletteIndex(column, this.height - row - 1));
				int sampleX = column;
				int sampleY = row;
				for (;;)
				{
					int factorY = (int)weights[weightY];
					weightX = startWeightX;
					for (;;)
					{
						// The product of two table weights is shifted back by weightShift bits,
						// and adding 8192 rounds it to nearest.
						int weight = factorY * (int)weights[weightX] + 8192 >> this.weightShift;
						sum[0] += (int)this.palette[index * 4] * weight;
						sum[1] += (int)this.palette[index * 4 + 1] * weight;
						sum[2] += (int)this.palette[index * 4 + 2] * weight;
						sum[3] += (int)this.palette[index * 4 + 3] * weight;
						total += weight;
						weightX += this.weightStepX;
						if (weightX >= limit)
						{
							break;
						}
						sampleX++;
						index = this.LimitPaletteIndex(this.GetPaletteIndex(sampleX, this.height - sampleY - 1));
					}
					weightY += this.weightStepY;
					if (weightY >= limit)
					{
						break;
					}
					sampleX = column;
					sampleY++;
					index = this.LimitPaletteIndex(this.GetPaletteIndex(sampleX, this.height - sampleY - 1));
				}
				sum[0] /= total;
				sum[1] /= total;
				sum[2] /= total;
				sum[3] /= total;
				if (sum[0] < 0)
				{
					sum[0] = 0;
				}
				if (sum[1] < 0)
				{
					sum[1] = 0;
				}
				if (sum[2] < 0)
				{
					sum[2] = 0;
				}
				if (sum[3] < 0)
				{
					sum[3] = 0;
				}
				if (sum[3] > 255)
				{
					sum[3] = 255;
				}
				// Alpha is clamped first, then scaled by the sampler alpha. At alpha 255, a value
				// of 255 stays 255; at alpha 128, a value of 128 becomes 64.
				sum[3] = (sum[3] * (int)this.alpha + 255 >> 8);
				if (sum[0] > 255)
				{
					sum[0] = 255;
				}
				if (sum[1] > 255)
				{
					sum[1] = 255;
				}
				if (sum[2] > 255)
				{
					sum[2] = 255;
				}
				// Palette entries are four bytes, in the order red, green, blue, alpha.
				pixels[offset] = (sum[3] << 24) + (sum[0] << 16) + (sum[1] << 8) + sum[2];
				offset++;
				this.mapper = SpanMapper.Advance(this.mapper);
				count--;
			}
			while (count > 0);
		}

		/// <summary>
		/// Clamps an index into the palette. With 16 bytes (four entries), 7 becomes 3 and -1
		/// becomes 0.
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

		protected byte[] samples;

		protected int width;

		protected int height;

		protected byte[] palette;

		protected int weightShift = 14;
	}
}
