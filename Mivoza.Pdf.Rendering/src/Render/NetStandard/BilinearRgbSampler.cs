/*
 * Fills a horizontal run of output pixels by sampling a 24-bit RGB image with bilinear filtering,
 * one packed ARGB value per pixel. The span mapper gives each output pixel's source position in
 * 24.8 fixed point. The integer part picks the top-left of four neighbouring source pixels, and
 * the low 8 bits weight the four. Neighbours outside the image are clamped to the edge, and every
 * read goes through LimitIndex, so a short strip is never indexed past its end.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class BilinearRgbSampler : ImageSampler
	{
		internal BilinearRgbSampler(PdfVisualImage image, SpanMapper mapper, byte alpha) : base(image, mapper, alpha)
		{
			// Used as the stride factor when each source pixel's byte offset is computed below.
			this.bytesPerPixel = 3;
		}

		/// <summary>
		/// Bilinear sampling of 3-byte RGB data. The output alpha is always the global alpha
		/// idList.
		/// </summary>
		internal override void SampleSpan(int[] pixels, int offset, int x, int y, int count)
		{
			// count must be at least 1, because the do-while writes one pixel before it tests
			// count.
			this.mapper.BeginSpan((double)x + this.centreOffsetX, (double)y + this.centreOffsetY, count);
			byte[] data = ((PdfImageStream)this.image.ImageStream).Strips[0];
			int width = this.image.Width;
			int height = this.image.Height;
			int[] sum = new int[3];
			do
			{
				int fractionX = 0;
				int fractionY = 0;
				this.mapper.GetPosition(ref fractionX, ref fractionY);
				fractionX -= this.fixedCentreOffsetX;
				fractionY -= this.fixedCentreOffsetY;
				// Positions are 24.8 fixed point. After the offset is taken off, 1.25 pixels
				// arrives as 320, which gives left 1 and, after the mask below, fractionX 64.
				int left = fractionX >> 8;
				int top = fractionY >> 8;
				// 32768 rounds the final >> 16, because the four weights add up to 65536.
				sum[0] = (sum[1] = (sum[2] = 32768));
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
				// The row is flipped and then multiplied by 3 bytes per pixel. For example, row 0
				// of a 10 × 5 image, column 2, starts at byte (4 * 10 + 2) * 3 = 126.
				int index = BilinearRgbSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 3);
				// Each weight is a product of 8-bit fractions, so the four always total 256 * 256.
				// With fractionX 64 and fractionY 0, the left pixel gets 49152 and the right one
				// 16384, a 3:1 blend.
				int weight = (256 - fractionX) * (256 - fractionY);
				sum[0] += weight * (int)data[index++];
				sum[1] += weight * (int)data[index++];
				sum[2] += weight * (int)data[index];
				if ((column = left + 1) < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				index = BilinearRgbSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 3);
				weight = fractionX * (256 - fractionY);
				sum[0] += weight * (int)data[index++];
				sum[1] += weight * (int)data[index++];
				sum[2] += weight * (int)data[index];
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
				index = BilinearRgbSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 3);
				weight = (256 - fractionX) * fractionY;
				sum[0] += weight * (int)data[index++];
				sum[1] += weight * (int)data[index++];
				sum[2] += weight * (int)data[index];
				if ((column = left + 1) < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				index = BilinearRgbSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 3);
				weight = fractionX * fractionY;
				sum[0] += weight * (int)data[index++];
				sum[1] += weight * (int)data[index++];
				sum[2] += weight * (int)data[index];
				// Shifting by 16 divides each channel sum by the total weight, which leaves 0-255.
				// The constant alpha fills the top byte.
				pixels[offset] = (int)this.alpha << 24 | sum[0] >> 16 << 16 | sum[1] >> 16 << 8 | sum[2] >> 16;
				offset++;
				// Advance returns the mapper moved by one pixel. It must be stored back, or the
				// next GetPosition would repeat this position.
				this.mapper = SpanMapper.Advance(this.mapper);
				count--;
			}
			while (count > 0);
		}

		/// <summary>
		/// Returns a start index where size bytes fit; an empty array gives 0.
		/// </summary>
		private static int LimitIndex(byte[] data, int index, int size)
		{
			if (index < 0)
			{
				return 0;
			}
			// Clamps to the last full pixel. With 30 bytes and size 3, index 45 becomes 27.
			if (index > data.Length - size)
			{
				return System.Math.Max(data.Length - size, 0);
			}
			return index;
		}
	}
}
