/*
 * Reads pixels from an image stream that holds componentCount bytes per pixel, row by row, and
 * writes them into a caller's buffer, each followed by an opaque alpha byte. GetPixelAt scales one
 * pixel's bytes to 0..1 and has the image's color space convert them to RGB. GetPixelsAt copies a
 * run of raw component bytes. Each call seeks before it reads.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ColorSpacePixelProvider : PixelProvider
	{
		internal ColorSpacePixelProvider(PdfVisualImage visualImage) : base(visualImage)
		{
			this.colorCache = new Dictionary<byte, int>();
			this.componentCount = visualImage.ColorSpace.ColorComponentCount;
			this.components = new double[this.componentCount];
		}

		internal override void GetPixelAt(int x, int y, byte[] buffer, int offset)
		{
			byte[] array = new byte[this.componentCount];
			// This is the byte offset of pixel (x, y). For example, width 10, x 2, y 1 and 3
			// components give (10 + 2) * 3 = 36.
			int position = (y * this.image.Width + x) * this.componentCount;
			((Stream)this.image.ImageStream).Position = (long)position;
			((Stream)this.image.ImageStream).Read(array, 0, array.Length);
			for (int i = 0; i < array.Length; i++)
			{
				this.components[i] = (double)array[i] / 255.0;
			}
			this.image.ColorSpace.ConvertToRgb(this.components, 0, buffer, offset);
			buffer[offset + 3] = byte.MaxValue;
		}

		internal override void GetPixelsAt(int x, int y, int count, byte[] buffer, int offset)
		{
			byte[] array = new byte[count * this.componentCount];
			((Stream)this.image.ImageStream).Position = (long)((y * this.image.Width + x) * this.componentCount);
			((Stream)this.image.ImageStream).Read(array, 0, array.Length);
			int i = 0;
			for (int j = 0; j < count; j++)
			{
				i = 0;
				while (i < this.componentCount)
				{
					// The output stride is componentCount + 1. With 3 components, pixel 2 fills
					// offset+8 to offset+10, and its alpha goes to offset+11.
					buffer[offset + j * (this.componentCount + 1) + i] = array[j * this.componentCount + i];
					i++;
				}
				buffer[offset + j * (this.componentCount + 1) + i] = byte.MaxValue;
			}
		}

		private Dictionary<byte, int> colorCache;

		private double[] components;

		private int componentCount;
	}
}
