using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ProjectCollection : ProcessSet
	{
		internal ProjectCollection(PdfVisualImage image, PackageToken mapper, FilterWeightTable filter, byte alpha) : base(image, mapper, filter, image.Palette, alpha)
		{
			this.windowInstance = 1;
		}

		/// <summary>
		/// Clamps the coordinates to the image, so kernel samples past the border repeat the edge
		/// pixels.
		/// </summary>
		internal override int ConnectBuilder(int x, int y)
		{
			if (x < 0)
			{
				x = 0;
			}
			if (x >= this.pathToken)
			{
				x = this.pathToken - 1;
			}
			if (y < 0)
			{
				y = 0;
			}
			if (y >= this.nextGenerator)
			{
				y = this.nextGenerator - 1;
			}
			int position = y * (int)this.rootData.Width + x;
			if (position < 0 || position >= this.captionAvailable.Length)
			{
				return 0;
			}
			return (int)(this.captionAvailable[position]);
		}
	}
}
