using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ToolboxEditor : NearestPaletteSampler
	{
		internal ToolboxEditor(PdfVisualImage image, PackageToken mapper, byte alpha) : base(image, mapper, image.Palette, alpha)
		{
			this.windowInstance = 1;
		}

		/// <summary>
		/// One byte per pixel. An index outside the strip returns 0.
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
