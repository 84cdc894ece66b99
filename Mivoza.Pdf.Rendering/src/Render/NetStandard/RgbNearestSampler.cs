/*
 * Fills a span of packed ARGB pixels from an RGB image of three bytes a pixel by picking the
 * source pixel under each position the span mapper gives, with one fixed alpha for every pixel.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class RgbNearestSampler : ImageSampler
	{
		internal RgbNearestSampler(PdfVisualImage image, SpanMapper mapper, byte alpha) : base(image, mapper, alpha)
		{
			this.bytesPerPixel = 3;
		}

		internal override void SampleSpan(int[] pixels, int offset, int x, int y, int count)
		{
			this.mapper.BeginSpan((double)x + this.centreOffsetX, (double)y + this.centreOffsetY, count);
			byte[] data = ((PdfImageStream)this.image.ImageStream).Strips[0];
			int width = this.image.Width;
			int height = this.image.Height;
			// The body runs before count is tested, so a call always writes at least one pixel.
			do
			{
				int fixedX = 0;
				int fixedY = 0;
				this.mapper.GetPosition(ref fixedX, ref fixedY);
				// Positions carry 8 fraction bits, so the shift drops to the whole pixel: 672
				// (0x2A0) gives column 2. Positions outside the image clamp to the edge pixel.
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
				// Rows are flipped, so row 0 reads the last row of the strip; LimitIndex then
				// keeps all three bytes inside the strip.
				int index = RgbNearestSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 3);
				pixels[offset] = (int)this.alpha << 24 | (int)data[index] << 16 | (int)data[index + 1] << 8 | (int)data[index + 2];
				offset++;
				this.mapper = SpanMapper.Advance(this.mapper);
				count--;
			}
			while (count > 0);
		}

		private static int LimitIndex(byte[] data, int index, int size)
		{
			if (index < 0)
			{
				return 0;
			}
			if (index > data.Length - size)
			{
				return System.Math.Max(data.Length - size, 0);
			}
			return index;
		}
	}
}
