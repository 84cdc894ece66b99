using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	class BlackWhiteSurfaceStream : ChunkedSurfaceStream
	{
		internal BlackWhiteSurfaceStream(PdfBlackWhiteRenderingSurface surface)
			: base(surface)
		{
			// Each row is padded to whole bytes: width 10 gives 2 bytes per row.
			length = ((surface.PixelWidth + 7) / 8) * surface.PixelHeight;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// if length 0 or end reached return 0
			if (length == 0 || position == length) return 0;
			// determine read count availability from current position to end of stream
			var canRead = (int)Math.Min(length - position, count);
			Array.Copy((surface as PdfBlackWhiteRenderingSurface).Bitmap, (int)position, buffer, offset, canRead);
			position += canRead;

			return canRead;
		}
	}
}
