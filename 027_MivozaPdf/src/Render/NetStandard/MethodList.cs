using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class MethodList : BilinearPaletteSampler
	{
		internal MethodList(PdfVisualImage image, PackageToken mapper, byte alpha) : base(image, mapper, image.Palette, alpha)
		{
			this.windowInstance = 1;
		}

		/// <summary>
		/// An index outside the strip returns palette index 0 rather than throwing.
		/// </summary>
		internal override int GetPaletteIndex(int x, int y)
		{
			byte[] strip = ((PdfImageStream)this.rootData.ImageStream).Strips[0];
			int position = y * (int)this.rootData.Width + x;
			if (position < 0 || position >= strip.Length)
			{
				return 0;
			}
			return (int)strip[position];
		}
	}
}
