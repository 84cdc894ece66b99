using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents a rendering surface with attached backing store, each pixel is presented as ARGB type.
	/// </summary>
	/// <typeparam name="T">Pixel type, can be byte or int.</typeparam>
	public class PdfArgbStripRenderingSurface<T> : PdfStripRenderingSurface<T>
		where T : struct
	{
		/// <summary>
		/// Initializes new instance of <see cref="PdfArgbStripRenderingSurface{T}"/> class.
		/// </summary>
		/// <param name="width">The width of rendering surface in pixels.</param>
		/// <param name="height">The height of rendering surface in pixels.</param>
		public PdfArgbStripRenderingSurface(int width, int height) : this(0, 0, width, height)
		{
		
		}

		/// <summary>
		/// Initializes new instance of <see cref="PdfArgbStripRenderingSurface{T}"/> class.
		/// </summary>
		public PdfArgbStripRenderingSurface() : this(0, 0, 0, 0)
		{
		
		}	

		internal PdfArgbStripRenderingSurface(int x, int y, int width, int height) : this(null, x, y, width, height)
		{

		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal PdfArgbStripRenderingSurface(T[][] data, int x, int y, int width, int height) : base(data, x, y, width, height)
		{
			if (typeof(T) == typeof(byte))
			{
				// With a byte T each pixel takes four array elements; with an int T one element
				// holds a whole packed pixel. pixelSize records this, and JoinEmulator and the
				// copy offsets depend on it.
				Painter = new FourByteStripPainter(this as PdfStripRenderingSurface<byte>);
				type = PdfRenderingSurfaceType.ArgbByte;
				pixelSize = 4;
			}
			else
			{
				Painter = new IntStripPainter(this as PdfStripRenderingSurface<int>);
				type = PdfRenderingSurfaceType.ArgbInt;
				pixelSize = 1;
			}

			// When strips are supplied they are used as given; they are allocated only when data
			// is null.
			if (data == null)
			{
				AllocateBitmap(x, y, width, height);
			}

			hasAlphaChannel = true;
			channelCount = 4;
		}

		internal override void AllocateBitmap(int x, int y, int width, int height)
		{            
			base.AllocateBitmap(x, y, width, height);            
		}

		/// <summary>
		/// Clears surface with specified color.
		/// </summary>
		/// <param name="r">Red color component.</param>
		/// <param name="g">Green color component.</param>
		/// <param name="b">Blue color component.</param>
		/// <param name="a">Alpha color component.</param>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			if (typeof(T) == typeof(byte))
			{
				foreach (var strip in Bitmap as byte[][])
				{
					for (int i = 0; i < strip.Length; i += 4)
					{
						strip[i] = r;
						strip[i + 1] = g;
						strip[i + 2] = b;
						strip[i + 3] = a;
					}
				}
			}
			else
			{
				// Alpha sits in the high byte, so an alpha of 128 or more makes color a negative
				// int. The bit pattern is unaffected.
				int color = (a << 24) + (r << 16) + (g << 8) + b;

				foreach (var strip in Bitmap as int[][])
				{
					for (int i = 0; i < strip.Length; i++)
					{
						strip[i] = color;
					}
				}
			}
		}

		internal override void FinishRendering()
		{
			if (typeof(T) == typeof(byte))
			{
				byte temp;
				var bitmap = Bitmap as byte[][];

				for (int i = 0; i < bitmap.Length; i++)
				{
					var strip = bitmap[i];

					// Each four-byte group is rotated right by one, so bytes (0,1,2,3) become
					// (3,0,1,2). The flattening below reads alpha at index 0, so this rotation has
					// to run first.
					for (int j = 0; j < strip.Length; j += 4)
					{
						temp = strip[j + 3];
						strip[j + 3] = strip[j + 2];
						strip[j + 2] = strip[j + 1];
						strip[j + 1] = strip[j];
						strip[j] = temp;
					}
				}

				if (FlattenOntoWhite)
				{
					byte b, g, r, a;
					int temp1;

					for (int i = 0; i < bitmap.Length; i++)
					{
						var strip = bitmap[i];

						for (int j = 0; j < strip.Length; j += 4)
						{
							a = strip[j];

							// Fully transparent pixels become opaque white. Partial alpha is
							// blended toward white as (a*c + (256-a)*255) >> 8. For example, a=128
							// and c=0 gives (0 + 32640) >> 8 = 127.
							if (a < 255)
							{
								if (a == 0)
								{
									strip[j] = strip[j + 1] = strip[j + 2] = strip[j + 3] = 255;
								}
								else
								{
									b = strip[j + 1];
									g = strip[j + 2];
									r = strip[j + 3];

									temp1 = (256 - a) * 255;

									b = (byte)((a * b + temp1) >> 8);
									g = (byte)((a * g + temp1) >> 8);
									r = (byte)((a * r + temp1) >> 8);

									strip[j] = 255;
									strip[j + 1] = b;
									strip[j + 2] = g;
									strip[j + 3] = r;
								}
							}
						}
					}
				}
			}
			else
			{
				if (FlattenOntoWhite)
				{
					byte b, g, r, a;
					int temp2;

					foreach (var strip in Bitmap as int[][])
					{
						for (int i = 0; i < strip.Length; i++)
						{
							a = (byte)(strip[i] >> 24);

							if (a < 255)
							{
								if (a == 0)
								{
									// For a zero alpha in the int form, the pixel becomes opaque
									// white, as in the byte form.
									strip[i] = unchecked((int)0xffffffff);
								}
								else
								{
									b = (byte)(strip[i] >> 16);
									g = (byte)(strip[i] >> 8);
									r = (byte)strip[i];

									temp2 = (256 - a) * 255;

									b = (byte)((a * b + temp2) >> 8);
									g = (byte)((a * g + temp2) >> 8);
									r = (byte)((a * r + temp2) >> 8);

									strip[i] = unchecked((int)0xff000000) + (b << 16) + (g << 8) + r;
								}
							}
						}
					}
				}
			}
		}

		internal override bool CanHold(int width, int height)
		{
			T[][] strips = Bitmap;
			// Every strip is assumed to have the same length, because only the first strip's width
			// is checked. An empty strip array makes strips[0] throw an exception.
			return !(strips.Length < height || strips[0].Length < width * pixelSize);
		}

		/// <summary>
		/// Creates and instance of <see cref="PdfRenderingSurface"/> that is compatible with this surface.
		/// </summary>
		/// <param name="x">The horizontal coordinate of the pixel.</param>
		/// <param name="y">The vertical coordinate of the pixel.</param>
		/// <param name="width">The width of the rectangle.</param>
		/// <param name="height">The height of the rectangle.</param>
		/// <param name="copyData">Indicates whether copy bitmap bits from parent surface to compatible one or not.</param>
		/// <returns>Instance of <see cref="PdfRenderingSurface"/> that is compatible with this surface.</returns>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			PdfArgbStripRenderingSurface<T> surface = new PdfArgbStripRenderingSurface<T>(x, y, width, height);

			if (copyData)
			{
				if (typeof(T) == typeof(byte))
				{
					var bitmap = Bitmap as byte[][];
					var surfaceBitmap = surface.Bitmap as byte[][];

					for (int i = 0; i < height; i++)
					{
						// The source row and column are relative to this surface's bounds origin,
						// so the requested rectangle must lie inside those bounds.
						Array.Copy(bitmap[y - Bounds.Y1 + i], (x - Bounds.X1) * 4, surfaceBitmap[i], 0, width * 4);
					}
				}
				else
				{
					var bitmap = Bitmap as int[][];
					var surfaceBitmap = surface.Bitmap as int[][];

					for (int i = 0; i < height; i++)
					{
						Array.Copy(bitmap[y - Bounds.Y1 + i], x - Bounds.X1, surfaceBitmap[i], 0, width);
					}
				}
			}

			return surface;
		}

		/// <summary>
		/// Converts surface to another soft mask surface.
		/// </summary>
		/// <param name="luminosity">Represents a value specifying whether to take into account only luminosity channel of surface pixel.</param>
		/// <returns>If successfull, instance of <see cref="IMaskRenderingSurface"/> that represents a soft mask, otherwise null.</returns>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override IMaskRenderingSurface ConvertToSoftMask(bool luminosity)
		{
			if (typeof(T) == typeof(int))
			{
				// Only an int T is supported; a byte T throws NotSupportedException.
				var result = new PdfGray8StripRenderingSurface(X, Y, Width, Height);

				var gray8 = result.Bitmap;
				var argb32 = Bitmap as int[][];

				if (luminosity)
				{
					for (int i = 0; i < PixelHeight; i++)
					{
						for (int j = 0; j < PixelWidth; j++)
						{
							// Luminosity here is the plain average of the three colour bytes with
							// no weighting. For example, (30+60+90)/3 = 60.
							gray8[i][j] = (byte)(((argb32[i][j] >> 16 & 0xff) + (argb32[i][j] >> 8 & 0xff) + (argb32[i][j] & 0xff)) / 3);
						}
					}
				}
				else
				{
					for (int i = 0; i < PixelHeight; i++)
					{
						for (int j = 0; j < PixelWidth; j++)
						{
							gray8[i][j] = (byte)(argb32[i][j] >> 24 & 0xff);
						}
					}
				}

				return result;
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		internal override void WriteStrips(Stream stream, int[] offsets, int[] lengths)
		{
			int length = PixelWidth * 4;

			byte[] buffer = new byte[length];

			if (typeof(T) == typeof(byte))
			{
				byte[][] bits = Bitmap as byte[][];

				for (int i = 0; i < PixelHeight; i++)
				{
					Buffer.BlockCopy(bits[i], 0, buffer, 0, length);

					for (int j = 0; j < length; j += 4)
					{
						byte temp = buffer[j];
						buffer[j] = buffer[j + 1];
						buffer[j + 1] = buffer[j + 2];
						buffer[j + 2] = buffer[j + 3];
						buffer[j + 3] = temp;
					}

					// Offsets are narrowed to int, so a stream position past int.MaxValue would
					// overflow. The offsets and lengths arrays need at least one entry per row.
					offsets[i] = (int)stream.Position;
					stream.Write(buffer, 0, length);
					lengths[i] = length;
				}
			}
			else
			{
				int[][] bits = Bitmap as int[][];

				for (int i = 0; i < PixelHeight; i++)
				{
					Buffer.BlockCopy(bits[i], 0, buffer, 0, length);

					// For int pixels only bytes 0 and 2 of each little-endian word are swapped.
					for (int j = 0; j < buffer.Length; j += 4)
					{
						byte temp = buffer[j + 2];
						buffer[j + 2] = buffer[j];
						buffer[j] = temp;
					}

					offsets[i] = (int)stream.Position;
					stream.Write(buffer, 0, length);
					lengths[i] = length;
				}
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			int length = Bounds.Width * 4;

			if (typeof(T) == typeof(byte))
			{
				Buffer.BlockCopy((Bitmap as byte[][])[y], 0, buffer, offset, length);

				for (int i = offset; i < length + offset; i += 4)
				{
					byte temp = buffer[i];
					buffer[i] = buffer[i + 1];
					buffer[i + 1] = buffer[i + 2];
					buffer[i + 2] = buffer[i + 3];
					buffer[i + 3] = temp;
				}
			}
			else
			{
				Buffer.BlockCopy((Bitmap as int[][])[y], 0, buffer, offset, length);

				for (int i = offset; i < length + offset; i += 4)
				{
					byte temp = buffer[i + 2];
					buffer[i + 2] = buffer[i];
					buffer[i] = temp;
				}
			}
		}
	}
}
