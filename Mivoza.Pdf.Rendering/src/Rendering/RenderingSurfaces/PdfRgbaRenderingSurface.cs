/*
 * Wraps an inner RGBA surface chosen by T (PdfRgbaByteRenderingSurface for byte,
 * PdfRgbaIntRenderingSurface for int) and forwards allocation, capacity checks, the surface stream
 * and FlattenOntoWhite to it. The inner bitmap is cached in bitmapData and exposed as T[] through
 * Bitmap. Rows are emitted at four bytes per pixel, and the int form reverses each pixel's bytes
 * on the way out.
 */
using Mivoza.Pdf.Imaging.Tiff;
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents rendering surface with packed RGBA 8-bit color and 16-bit alpha components.
	/// </summary>
	public class PdfRgbaRenderingSurface<T> : PdfRenderingSurface
		where T : struct
	{
		/// <summary>
		/// Holds the inner surface's array as object so that Bitmap can cast it to T[]; it must be
		/// re-read whenever the inner surface allocates.
		/// </summary>
		private object bitmapData;

		/// <summary>
		/// Initializes new instance of <see cref="PdfRgbaRenderingSurface{T}"/>.
		/// </summary>
		/// <param name="width">The surface width in pixels</param>
		/// <param name="height">The surface height in pixels</param>
		public PdfRgbaRenderingSurface(int width, int height) : this(0, 0, width, height)
		{
			
		}

		/// <summary>
		/// Initializes new instance of <see cref="PdfRgbaRenderingSurface{T}"/> class.
		/// </summary>
		public PdfRgbaRenderingSurface() : this(0, 0, 0, 0)
		{
			
		}

		internal PdfRgbaRenderingSurface(int x, int y, int width, int height) : this(null, x, y, width, height)
		{
		
		}

		/// <summary>
		/// Any T other than byte or int throws. Type and channel count are copied from the inner
		/// surface, while PixelWidth and PixelHeight are set here.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal PdfRgbaRenderingSurface(T[] data, int x, int y, int width, int height)
		{
			hasAlphaChannel = true;

			if (typeof(T) == typeof(byte))
			{
				baseSurface = new PdfRgbaByteRenderingSurface(x, y, width, height);
				this.bitmapData = (baseSurface as PdfRgbaByteRenderingSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				var bitmap = data as int[];
				baseSurface = new PdfRgbaIntRenderingSurface(bitmap, x, y, width, height);
				this.bitmapData = (baseSurface as PdfRgbaIntRenderingSurface).Bitmap;
			}
			else
			{
				throw new ArgumentOutOfRangeException("Surface type can be only byte or int");
			}

			type = baseSurface.Type;
			
			channelCount = baseSurface.ChannelCount;
			PixelWidth = width;
			PixelHeight = height;
		}

		/// <summary>
		/// Gets the bitmap bits.
		/// </summary>
		public T[] Bitmap
		{
			get
			{
				return bitmapData as T[];
			}
		}

		internal override bool FlattenOntoWhite
		{
			get
			{
				return baseSurface.FlattenOntoWhite;
			}
			set
			{
				baseSurface.FlattenOntoWhite = value;
			}
		}

		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			PixelWidth = width;
			PixelHeight = height;

			baseSurface.AllocateBitmap(x, y, width, height);

			// Re-reads the inner array after allocation so that Bitmap does not keep returning an
			// earlier array.
			if (typeof(T) == typeof(byte))
			{
				this.bitmapData = (baseSurface as PdfRgbaByteRenderingSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				this.bitmapData = (baseSurface as PdfRgbaIntRenderingSurface).Bitmap;
			}
		}

		internal override SurfaceStream GetSurfaceStream()
		{
			return baseSurface.GetSurfaceStream();
		}

		internal override bool CanHold(int width, int height)
		{
			return baseSurface.CanHold(width, height);
		}

		/// <summary>
		/// Rows are contiguous in one array at Bounds.Width*4 bytes each, so the byte form writes
		/// all rows in a single call.
		/// </summary>
		internal override void WriteStrips(Stream stream, int[] offsets, int[] lengths)
		{
			int width = Bounds.Width;
			int height = Bounds.Height;
			int length = width * 4;

			byte[] bits;

			if (typeof(T) == typeof(byte))
			{
				bits = Bitmap as byte[];
				stream.Write(bits, 0, length * height);
			}
			else
			{
				byte temp;
				byte[] buffer = new byte[length];
				int[] bitmap = Bitmap as int[];

				for (int i = 0; i < height; i++)
				{
					// Buffer.BlockCopy offsets are in bytes, so i*length addresses row i of the
					// int array.
					Buffer.BlockCopy(bitmap, i * length, buffer, 0, length);

					// Reverses each 4-byte group by swapping bytes 0 and 3, then 1 and 2: p, q, r,
					// s become s, r, q, p.
					for (int j = 0; j < buffer.Length; j += 4)
					{
						temp = buffer[j + 3];
						buffer[j + 3] = buffer[j];
						buffer[j] = temp;

						temp = buffer[j + 1];
						buffer[j + 1] = buffer[j + 2];
						buffer[j + 2] = temp;
					}

					stream.Write(buffer, 0, length);
				}
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// The caller's buffer needs Bounds.Width*4 bytes starting at offset; the int form gets
			// the same byte reversal as in WriteStrips.
			int length = Bounds.Width * 4;

			if (typeof(T) == typeof(byte))
			{
				Buffer.BlockCopy(Bitmap as byte[], y * length, buffer, offset, length);
			}
			else
			{
				byte temp;
				Buffer.BlockCopy(Bitmap as int[], y * length, buffer, offset, length);

				for (int i = offset; i < length + offset; i += 4)
				{
					temp = buffer[i + 3];
					buffer[i + 3] = buffer[i];
					buffer[i] = temp;

					temp = buffer[i + 1];
					buffer[i + 1] = buffer[i + 2];
					buffer[i + 2] = temp;
				}
			}
		}
	}
}
