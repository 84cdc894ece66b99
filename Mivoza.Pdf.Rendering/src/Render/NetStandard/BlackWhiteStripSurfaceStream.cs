/*
 * Presents a bitonal strip surface as one read-only byte stream whose position walks the jagged
 * bitmap row by row, and Read splits each request at row ends. RowLength, the bytes per stored
 * row, has to be nonzero before Read divides by it.
 */
using System;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	class BlackWhiteStripSurfaceStream : ChunkedSurfaceStream
	{
		private int rowLength;

		internal BlackWhiteStripSurfaceStream(PdfBlackWhiteStripRenderingSurface surface)
			: base(surface)
		{
			// Rows round up to whole bytes of eight pixels: width 10 and height 3 give 2 bytes per
			// row and a length of 6.
			length = ((surface.PixelWidth + 7) / 8) * surface.PixelHeight;
		}

		internal int RowLength
		{
			get
			{
				return rowLength;
			}

			set
			{
				rowLength = value;
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// if length 0 or end reached return 0
			if (length == 0 || position == length) return 0;
			// determine read count availability from current position to end of stream
			var canRead = (int)Math.Min(length - position, count);

			byte[][] bitmap = (surface as PdfBlackWhiteStripRenderingSurface).Bitmap;
			int row = (int)(position / RowLength);
			int col = (int)(position % RowLength);

			position += canRead;
			int len;
			int writeLen = canRead;
			while (writeLen > 0)
			{
				len = Math.Min(writeLen, RowLength - col);
				Array.Copy(bitmap[row], col, buffer, offset, len);
				writeLen -= RowLength - col; row++; col = 0; offset += len;
			}

			return canRead;
		}
	}
}
