using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class CmykPixelProvider : PixelProvider
	{
		internal CmykPixelProvider(PdfVisualImage visualImage) : base(visualImage)
		{
		}

		/// <summary>
		/// Reads the 4 source bytes of pixel (x, y) from a row-major stream of width * 4 bytes per
		/// row, then writes 255 into the byte after them.
		/// </summary>
		internal override void GetPixelAt(int x, int y, byte[] buffer, int offset)
		{
			int position = (y * this.image.Width + x) * 4;
			((Stream)this.image.ImageStream).Position = (long)position;
			((Stream)this.image.ImageStream).Read(buffer, offset, 4);
			buffer[offset + 4] = byte.MaxValue;
		}

		internal override void GetPixelsAt(int x, int y, int count, byte[] buffer, int offset)
		{
			int position = 0;
			int pixel = 0;
			while (count-- > 0)
			{
				position = (y * this.image.Width + x) * 4;
				((Stream)this.image.ImageStream).Position = (long)position;
				((Stream)this.image.ImageStream).Read(buffer, offset + 5 * pixel, 4);
				// The fifth byte of each 5-byte slot is set to 255 after the 4 copied bytes.
				buffer[offset + 5 * pixel + 4] = byte.MaxValue;
				pixel++;
				x++;
			}
		}
	}
}
