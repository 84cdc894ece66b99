/*
 * Supplies a bilinear palette sampler with one-byte palette indices read from the first strip of
 * the image stream; positions outside that strip read as index 0.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class Indexed8BilinearSampler : BilinearPaletteSampler
	{
		internal Indexed8BilinearSampler(PdfVisualImage image, SpanMapper mapper, byte alpha) : base(image, mapper, image.Palette, alpha)
		{
			this.bytesPerPixel = 1;
		}

		/// <summary>
		/// An index outside the strip returns palette index 0 rather than throwing.
		/// </summary>
		internal override int GetPaletteIndex(int x, int y)
		{
			byte[] strip = ((PdfImageStream)this.image.ImageStream).Strips[0];
			// Row-major, one byte per pixel: with width 10, x 3 and y 2 give position 23.
			int position = y * this.image.Width + x;
			if (position < 0 || position >= strip.Length)
			{
				return 0;
			}
			return (int)strip[position];
		}
	}
}
