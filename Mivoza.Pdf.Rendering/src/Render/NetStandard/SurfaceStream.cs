/*
 * Base for read-only, seekable streams over a rendering surface's pixel data. Derived classes set
 * length and implement Read over the surface. Seek clamps the position to [0, length], and Write,
 * WriteByte, SetLength and Flush do nothing.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	abstract class SurfaceStream : PdfStream
	{
		protected PdfRenderingSurface surface;
		/// <summary>
		/// Set by the derived constructors. While it stays 0, the Position setter ignores
		/// assignments.
		/// </summary>
		protected long length;
		protected long position;

		internal SurfaceStream(PdfRenderingSurface surface)
		{
			this.surface = surface;
			position = 0;
		}

		internal PdfRenderingSurface Surface
		{
			get
			{
				return surface;
			}
		}

		public override long Length
		{
			get
			{
				return length;
			}
		}

		public override long Position
		{
			get
			{
				return position;
			}
			set
			{
				// With length 0 the assignment is dropped. Otherwise a value past the end is cut
				// to length, so 120 on a length of 100 gives 100.
				if (length > 0)
				{
					position = value > length ? length : value;
				}
			}
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Single-byte reads report end of stream, so callers have to use Read.
		/// </summary>
		public override int ReadByte()
		{
			return -1;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
		}

		public override void WriteByte(byte value)
		{
		}

		public override void SetLength(long value)
		{
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					position = offset;
					break;
				case SeekOrigin.Current:
					position += offset;
					break;
				case SeekOrigin.End:
					// From End the offset is added to length, so a negative offset moves before the
					// end; the result is then clamped to [0, length].
					position = length + offset;
					break;
			}

			if (position < 0)
			{
				position = 0;
			}
			if (position > length)
			{
				position = length;
			}
			return position;
		}

		public override int Peek()
		{
			return -1;
		}
	}
}
