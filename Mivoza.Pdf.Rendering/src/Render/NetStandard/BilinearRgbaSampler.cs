/*
 * Fills a run of output pixels from an image stored as four bytes per texel in the first strip of
 * its image stream, bilinearly blending the four texels around each mapped position. When a mask
 * sampler is given, it first samples the same span into a scratch buffer. After the colour pass,
 * the mask's lowest byte, scaled by alpha, replaces each output pixel's top byte. The mapper is
 * started once per span and advanced after every pixel.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class BilinearRgbaSampler : ImageSampler
	{
		internal BilinearRgbaSampler(PdfVisualImage image, SpanMapper mapper, byte alpha, ImageSampler mask) : base(image, mapper, alpha)
		{
			this.bytesPerPixel = 4;
			this.maskSampler = mask;
		}

		internal override void SampleSpan(int[] pixels, int offset, int x, int y, int count)
		{
			this.mapper.BeginSpan((double)x + this.centreOffsetX, (double)y + this.centreOffsetY, count);
			byte[] data = ((PdfImageStream)this.image.ImageStream).Strips[0];
			int width = this.image.Width;
			int height = this.image.Height;
			int[] sum = new int[4];
			int[] maskPixels = new int[count];
			int start = offset;
			if (this.maskSampler != null)
			{
				this.maskSampler.SampleSpan(maskPixels, 0, x, y, count);
			}
			// As in the palette sampler, count should be at least 1 because the body runs before
			// the test.
			do
			{
				int fractionX = 0;
				int fractionY = 0;
				this.mapper.GetPosition(ref fractionX, ref fractionY);
				fractionX -= this.fixedCentreOffsetX;
				fractionY -= this.fixedCentreOffsetY;
				int left = fractionX >> 8;
				int top = fractionY >> 8;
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
				// Byte offset of the texel with its row mirrored, clamped by LimitIndex so the
				// four bytes read stay inside data.
				int index = BilinearRgbaSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 4);
				int weight = (256 - fractionX) * (256 - fractionY);
				// A texel whose fourth byte is 0 adds white to the colour sums and nothing to
				// alpha. For example, opaque red (255,0,0,255) and a transparent texel at half
				// weight each blend to colour (255,128,128) with alpha 128.
				if (data[index + 3] == 0)
				{
					sum[0] += weight * 255;
					sum[1] += weight * 255;
					sum[2] += weight * 255;
				}
				else
				{
					sum[0] += weight * (int)data[index++];
					sum[1] += weight * (int)data[index++];
					sum[2] += weight * (int)data[index++];
					sum[3] += weight * (int)data[index];
				}
				if ((column = left + 1) < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				index = BilinearRgbaSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 4);
				weight = fractionX * (256 - fractionY);
				if (data[index + 3] == 0)
				{
					sum[0] += weight * 255;
					sum[1] += weight * 255;
					sum[2] += weight * 255;
				}
				else
				{
					sum[0] += weight * (int)data[index++];
					sum[1] += weight * (int)data[index++];
					sum[2] += weight * (int)data[index++];
					sum[3] += weight * (int)data[index];
				}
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
				index = BilinearRgbaSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 4);
				weight = (256 - fractionX) * fractionY;
				if (data[index + 3] == 0)
				{
					sum[0] += weight * 255;
					sum[1] += weight * 255;
					sum[2] += weight * 255;
				}
				else
				{
					sum[0] += weight * (int)data[index++];
					sum[1] += weight * (int)data[index++];
					sum[2] += weight * (int)data[index++];
					sum[3] += weight * (int)data[index];
				}
				if ((column = left + 1) < 0)
				{
					column = 0;
				}
				if (column >= width)
				{
					column = width - 1;
				}
				index = BilinearRgbaSampler.LimitIndex(data, ((this.image.Height - row - 1) * width + column) * this.bytesPerPixel, 4);
				weight = fractionX * fractionY;
				if (data[index + 3] == 0)
				{
					sum[0] += weight * 255;
					sum[1] += weight * 255;
					sum[2] += weight * 255;
				}
				else
				{
					sum[0] += weight * (int)data[index++];
					sum[1] += weight * (int)data[index++];
					sum[2] += weight * (int)data[index++];
					sum[3] += weight * (int)data[index];
				}
				// Unlike the palette sampler, alpha here is scaled by dividing by 255, so alpha
				// 128 over an opaque texel gives 128.
				pixels[offset] = (sum[3] >> 16) * (int)this.alpha / 255 << 24 | sum[0] >> 16 << 16 | sum[1] >> 16 << 8 | sum[2] >> 16;
				offset++;
				this.mapper = SpanMapper.Advance(this.mapper);
				count--;
			}
			while (count > 0);
			if (this.maskSampler != null)
			{
				for (int i = 0; i < maskPixels.Length; i++)
				{
					// Keeps the low 24 colour bits and sets the top byte to ((mask & 255) * alpha
					// + 255) >> 8; a mask byte of 255 with alpha 255 gives 255.
					pixels[start + i] = ((pixels[start + i] & 16777215) + ((maskPixels[i] & 255) * (int)this.alpha + 255 >> 8 << 24));
				}
			}
		}

		/// <summary>
		/// Returns index when size bytes fit from it, else the last start that fits: length 16,
		/// size 4 and index 20 give 12. A negative index, or data shorter than size, gives 0.
		/// </summary>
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

		private ImageSampler maskSampler;
	}
}
