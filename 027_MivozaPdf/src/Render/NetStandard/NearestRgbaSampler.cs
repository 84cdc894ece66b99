using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class NearestRgbaSampler : MenuTable
	{
		internal NearestRgbaSampler(PdfVisualImage image, PackageToken mapper, byte alpha) : base(image, mapper, alpha)
		{
			this.windowInstance = 4;
		}

		/// <summary>
		/// Nearest-neighbour sampling of 4-byte data. The fourth byte becomes alpha, and the global
		/// alpha is not applied.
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
				// Example: row 0 of an image with height 5 and width 10 at column 3 reads byte (4
				// * 10 + 3) * 4 = 172.
				int index = NearestRgbaSampler.LimitIndex(data, ((int)(this.rootData.Height - row - 1) * width + column) * this.windowInstance, 4);
				pixels[offset] = (int)data[index + 3] << 24 | (int)data[index] << 16 | (int)data[index + 1] << 8 | (int)data[index + 2];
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
