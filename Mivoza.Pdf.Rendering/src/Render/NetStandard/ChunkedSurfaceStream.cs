/*
 * Adds a WriteTo that copies the stream to another stream in 64 KiB chunks, starting at the
 * current position and stopping after the first short read. It then puts the position back where
 * it was.
 */
using System.IO;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	abstract class ChunkedSurfaceStream : SurfaceStream
	{
		internal ChunkedSurfaceStream(PdfRenderingSurface surface)
			: base(surface)
		{
		}

		public override void WriteTo(Stream stream)
		{
			byte[] buffer = new byte[65536];
			int readCount = buffer.Length;
			long savedPosition = Position;
			while (readCount == buffer.Length)
			{
				readCount = Read(buffer, 0, buffer.Length);
				stream.Write(buffer, 0, readCount);
			}
			Position = savedPosition;
		}
	}
}
