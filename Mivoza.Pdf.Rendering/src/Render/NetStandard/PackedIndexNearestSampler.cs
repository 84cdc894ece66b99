/*
 * Reads palette indices packed several to a byte from the image's first strip; the constructor
 * derives the mask, pixels per byte and bytes per row from the bit depth for GetPaletteIndex to
 * use.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class PackedIndexNearestSampler : NearestPaletteSampler
	{
		internal PackedIndexNearestSampler(PdfVisualImage image, SpanMapper mapper, byte[] palette, byte alpha) : base(image, mapper, palette, alpha)
		{
			this.bytesPerPixel = 1;
			this.bitsPerComponent = image.BitsPerComponent;
			this.pixelsPerByte = 8 / this.bitsPerComponent;
			int num = this.bitsPerComponent;
			if (num == 1)
			{
				this.mask = 1;
				this.bytesPerRow = (image.Width + 7) / 8;
				return;
			}
			if (num == 2)
			{
				this.mask = 3;
				this.bytesPerRow = (image.Width + 3) / 4;
				return;
			}
			if (num != 4)
			{
				this.mask = byte.MaxValue;
				return;
			}
			this.mask = 15;
			this.bytesPerRow = (image.Width + 1) / 2;
		}

		internal override int GetPaletteIndex(int x, int y)
		{
			byte[] strip = ((PdfImageStream)this.image.ImageStream).Strips[0];
			int position = y * this.bytesPerRow + x / this.pixelsPerByte;
			if (position < 0 || position >= strip.Length)
			{
				return 0;
			}
			// Pixels sit high bits first. At 2 bits with x = 5 the byte is x / 4 = 1, the shift is
			// 8 - (5 % 4 + 1) * 2 = 4, and mask 3 keeps bits 5 and 4.
			return (int)strip[position] >> (8 - (x % this.pixelsPerByte + 1) * this.bitsPerComponent) & this.mask;
		}

		private int mask;

		private int pixelsPerByte;

		private int bytesPerRow;

		private int bitsPerComponent;
	}
}
