/*
 * Provides a rendering surface that stores one array per pixel row, with each pixel held either as
 * four bytes (T is byte) or as one packed int (T is int); the constructor picks the painter and
 * the per-pixel stride from T. After drawing, FinishRendering reorders the channels in place and,
 * when FlattenOntoWhite is set, composites partly transparent pixels onto opaque white.
 * WriteStrips and ReadProcessedImageLine copy rows out with a further byte reorder and leave the
 * strips unchanged.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents a rendering surface with attached backing store, each pixel is presented as BGRA type.
	/// </summary>
	/// <typeparam name="T">Pixel type, can be byte or int.</typeparam>
	public class PdfBgraStripRenderingSurface<T> : PdfStripRenderingSurface<T>
		where T : struct
	{
		/// <summary>
		/// Initializes new instance of <see cref="PdfBgraStripRenderingSurface{T}"/> class.
		/// </summary>
		/// <param name="width">The width of rendering surface in pixels.</param>
		/// <param name="height">The height of rendering surface in pixels.</param>
		public PdfBgraStripRenderingSurface(int width, int height) : this(0, 0, width, height)
		{
			
		}

		/// <summary>
		/// Initializes new instance of <see cref="PdfBgraStripRenderingSurface{T}"/> class.
		/// </summary>
		public PdfBgraStripRenderingSurface() : this(0, 0, 0, 0)
		{
			
		}	

		internal PdfBgraStripRenderingSurface(int x, int y, int width, int height) : this(null, x, y, width, height)
		{

		}

		/// <summary>
		/// When data is supplied, it becomes the backing store as given and nothing is allocated;
		/// with null, AllocateBitmap builds the strips. pixelSize is the number of T elements per
		/// pixel (4 for byte, 1 for int), and CanHold relies on it.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal PdfBgraStripRenderingSurface(T[][] data, int x, int y, int width, int height) : base(data, x, y, width, height)
		{
			if (typeof(T) == typeof(byte))
			{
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
		/// <param name="r">Red color byte component.</param>
		/// <param name="g">Green color byte component.</param>
		/// <param name="b">Blue color byte component.</param>
		/// <param name="a">Alpha color byte component.</param>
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
				// Packs alpha into bits 24-31, then red, green and blue down to bits 0-7; r=255,
				// g=128, b=0, a=255 gives 0xFFFF8000.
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

		/// <summary>
		/// FinishRendering changes the strips in place, so it should run once after drawing; a
		/// second call reorders the channels again.
		/// </summary>
		internal override void FinishRendering()
		{
			if (typeof(T) == typeof(byte))
			{
				byte temp;

				var bitmap = Bitmap as byte[][];

				if (FlattenOntoWhite)
				{
					byte b, g, r, a;
					int temp1;

					for (int i = 0; i < bitmap.Length; i++)
					{
						var strip = bitmap[i];

						for (int j = 0; j < strip.Length; j += 4)
						{
							// In the byte form, alpha sits at index 3, and the bytes at indexes 0
							// to 2 are read as blue, green and red.
							a = strip[j + 3];

							if (a < 255)
							{
								if (a == 0)
								{
									strip[j] = strip[j + 1] = strip[j + 2] = strip[j + 3] = 255;
								}
								else
								{
									b = strip[j];
									g = strip[j + 1];
									r = strip[j + 2];

									// Compositing onto white uses c' = (a*c + (256 - a)*255) >> 8;
									// for a=128 and c=200 this gives (25600 + 32640) >> 8 = 227,
									// and for c=0 it gives 127. A zero alpha skips the formula and
									// gives white directly.
									temp1 = (256 - a) * 255;

									b = (byte)((a * b + temp1) >> 8);
									g = (byte)((a * g + temp1) >> 8);
									r = (byte)((a * r + temp1) >> 8);

									// The blended pixel is stored with bytes 0 and 2 exchanged
									// relative to the read order, the same swap that opaque pixels
									// get, and its alpha becomes 255.
									strip[j] = r;
									strip[j + 1] = g;
									strip[j + 2] = b;
									strip[j + 3] = 255;
								}
							}
							else
							{
								temp = strip[j + 2];
								strip[j + 2] = strip[j];
								strip[j] = temp;
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < bitmap.Length; i++)
					{
						var strip = bitmap[i];

						for (int j = 0; j < strip.Length; j += 4)
						{
							temp = strip[j + 2];
							strip[j + 2] = strip[j];
							strip[j] = temp;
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
							b = (byte)(strip[i] >> 16 & 0xff);
							g = (byte)(strip[i] >> 8 & 0xff);
							r = (byte)(strip[i] & 0xff);
							a = (byte)(strip[i] >> 24);

							if (a < 255)
							{
								if (a == 0)
								{
									r = g = b = 255;
								}
								else
								{
									temp2 = (256 - a) * 255;

									b = (byte)((a * b + temp2) >> 8);
									g = (byte)((a * g + temp2) >> 8);
									r = (byte)((a * r + temp2) >> 8);
								}
							}

							// Repacks the pixel with alpha moved to the low byte and the former
							// low byte moved to the top. For example, 0x80000000 (a=128, all
							// colors 0) becomes 0x7F7F7FFF, and a zero alpha gives 0xFFFFFFFF.
							strip[i] = (r << 24) + (g << 16) + (b << 8) + 0xff;
						}
					}
				}
				else
				{
					byte b, g, r, a;

					foreach (var strip in Bitmap as int[][])
					{
						for (int i = 0; i < strip.Length; i++)
						{
							a = (byte)(strip[i] >> 24 & 0xff);
							b = (byte)(strip[i] >> 16 & 0xff);
							g = (byte)(strip[i] >> 8 & 0xff);
							r = (byte)(strip[i] & 0xff);

							// Without blending, the repacking simply reverses the int's byte
							// order: 0xAABBCCDD becomes 0xDDCCBBAA.
							strip[i] = (r << 24) + (g << 16) + (b << 8) + a;
						}
					}
				}
			}
		}

		internal override bool CanHold(int width, int height)
		{
			T[][] strips = Bitmap;
			// A width by height request fits when there are at least height strips and the first
			// strip has width*pixelSize elements; a 100-pixel-wide request needs 400 bytes or 100
			// ints.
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
			PdfBgraStripRenderingSurface<T> surface = new PdfBgraStripRenderingSurface<T>(x, y, width, height);

			if (copyData)
			{
				if (typeof(T) == typeof(byte))
				{
					var bitmap = Bitmap as byte[][];
					var surfaceBitmap = surface.Bitmap as byte[][];

					for (int i = 0; i < height; i++)
					{
						// Source rows and columns are offset by this surface's Bounds origin. With
						// Bounds at (10, 20), x=15 and y=25, copying starts at row 5 and at byte
						// 20 in the byte form or element 5 in the int form. The requested
						// rectangle must lie inside Bounds.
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
		/// Each row is copied into one scratch buffer, reordered and written. offsets[i] gets the
		/// stream position before the write and lengths[i] gets the row's byte count, so both
		/// arrays need at least PixelHeight entries.
		/// </summary>
		internal override void WriteStrips(Stream stream, int[] offsets, int[] lengths)
		{

			int length = PixelWidth * 4;
			byte temp;

			byte[] buffer = new byte[length];

			if (typeof(T) == typeof(byte))
			{
				var bits = Bitmap as byte[][];

				for (int i = 0; i < PixelHeight; i++)
				{
					Buffer.BlockCopy(bits[i], 0, buffer, 0, length);

					for (int j = 0; j < buffer.Length; j += 4)
					{
						temp = buffer[j + 2];
						buffer[j + 2] = buffer[j];
						buffer[j] = temp;
					}

					offsets[i] = (int)stream.Position;
					stream.Write(buffer, 0, length);
					lengths[i] = length;
				}
			}
			else
			{
				var bits = Bitmap as int[][];

				for (int i = 0; i < PixelHeight; i++)
				{
					// Buffer.BlockCopy counts bytes, so length = PixelWidth*4 covers exactly
					// PixelWidth ints of the strip.
					Buffer.BlockCopy(bits[i], 0, buffer, 0, length);

					// Rotates each 4-byte group left by one: bytes p, q, r, s become q, r, s, p.
					for (int j = 0; j < buffer.Length; j += 4)
					{
						temp = buffer[j];
						buffer[j] = buffer[j + 1];
						buffer[j + 1] = buffer[j + 2];
						buffer[j + 2] = buffer[j + 3];
						buffer[j + 3] = temp;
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
			// The caller's buffer must hold Bounds.Width*4 bytes starting at offset, and y indexes
			// the strips directly; the bytes get the same reorder as in WriteStrips.
			int length = Bounds.Width * 4;
			byte temp;

			if (typeof(T) == typeof(byte))
			{
				Buffer.BlockCopy((Bitmap as byte[][])[y], 0, buffer, offset, length);

				for (int i = offset; i < length + offset; i += 4)
				{
					temp = buffer[i + 2];
					buffer[i + 2] = buffer[i];
					buffer[i] = temp;
				}
			}
			else
			{
				Buffer.BlockCopy((Bitmap as int[][])[y], 0, buffer, offset, length);

				for (int i = offset; i < length + offset; i += 4)
				{
					temp = buffer[i];
					buffer[i] = buffer[i + 1];
					buffer[i + 1] = buffer[i + 2];
					buffer[i + 2] = buffer[i + 3];
					buffer[i + 3] = temp;
				}
			}
		}
	}
}
