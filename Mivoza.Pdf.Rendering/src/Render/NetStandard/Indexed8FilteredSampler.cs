/*
 * Reads palette indices from an 8-bit indexed image, one sample byte per pixel, clamping
 * coordinates to the image edges first.
 */
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class Indexed8FilteredSampler : FilteredPaletteSampler
	{
		internal Indexed8FilteredSampler(PdfVisualImage image, SpanMapper mapper, FilterWeightTable filter, byte alpha) : base(image, mapper, filter, image.Palette, alpha)
		{
			this.bytesPerPixel = 1;
		}

		internal override int GetPaletteIndex(int x, int y)
		{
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
			// Row stride is image.Width bytes; for example, x = 3, y = 2 on a 10-wide image reads
			// byte 23. A position outside samples yields index 0.
			int position = y * this.image.Width + x;
			if (position < 0 || position >= this.samples.Length)
			{
				return 0;
			}
			return (int)(this.samples[position]);
		}
	}
}
