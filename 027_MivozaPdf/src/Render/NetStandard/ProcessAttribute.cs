using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ProcessAttribute : MenuTable
	{
		internal ProcessAttribute(PdfVisualImage image, PackageToken mapper, byte alpha) : base(image, mapper, alpha)
		{
			this.windowInstance = 3;
		}

		/// <summary>
		/// Nearest-neighbour sampling of 3-byte RGB data. Alpha is the global alpha idList.
		/// </summary>
		internal override void QuoteReference(int[] pixels, int offset, int x, int y, int count)
		{
			this.lockDisposed.BatchBuildClient((double)x + this.lockCollection, (double)y + this.managerID, count);
			byte[] data = ((PdfImageStream)this.rootData.ImageStream).Strips[0];
			int width = (int)this.rootData.Width;
			int height = (int)this.rootData.Height;
			do
			{
				int fixedX = 0;
				int fixedY = 0;
				this.lockDisposed.ExitActivity(ref fixedX, ref fixedY);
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
				// The row is flipped and multiplied by 3 bytes per pixel, and the start is clamped
				// so that 3 bytes fit.
				int index = ProcessAttribute.LimitIndex(data, ((int)(this.rootData.Height - row - 1) * width + column) * this.windowInstance, 3);
				pixels[offset] = (int)this.idList << 24 | (int)data[index] << 16 | (int)data[index + 1] << 8 | (int)data[index + 2];
				offset++;
				this.lockDisposed = PackageToken.CloseAspect(this.lockDisposed);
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
			if (index > data.Length - size)
			{
				return System.Math.Max(data.Length - size, 0);
			}
			return index;
		}
	}
}
