/*
 * Holds an RGB-with-alpha image as one int per pixel in a row-major int array, packed with alpha
 * on top while rendering, which Clear writes directly. GetPixel, SetPixel, the span methods,
 * WriteRawPixels and ReadProcessedImageLine instead read and write the repacked output layout,
 * exchanging bytes in R, G, B, A order. Initialize is the single setup path: it wraps a caller's
 * array or allocates one sized width * height.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Stores one pixel per int with alpha in the top byte and red, green, blue below it, until
	/// PrepareOutputPixels repacks the array as B, G, R, A from high byte to low.
	/// </summary>
	internal class PdfBgraIntRenderingSurface : PdfIntRenderingSurface
	{
		#region ctor
		internal PdfBgraIntRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}
		internal PdfBgraIntRenderingSurface()
		{
			AllocateBitmap(0, 0, 0, 0);
		}
		internal PdfBgraIntRenderingSurface(int x, int y, int width, int height)
		{
			AllocateBitmap(x, y, width, height);
		}
		/// <summary>
		/// Wraps the caller's array without copying it or checking its length against width *
		/// height.
		/// </summary>
		internal PdfBgraIntRenderingSurface(int[] bitmap, int x, int y, int width, int height)
		{
			Initialize(bitmap, x, y, width, height);
		}
		#endregion
		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			Initialize(null, x, y, width, height);
		}

		internal void Initialize(int[] bitmap, int x, int y, int width, int height)
		{
			hasAlphaChannel = true; PixelWidth = width; PixelHeight = height; this.bitmap = bitmap;

			// Only a null array triggers allocation; a caller-provided one is kept as is.
			if (bitmap == null)
			{
				this.bitmap = new int[width * height];
			}

			channelCount = 4; colorSpace = new Graphics.PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.BgraInt;
			Bounds = new Rendering.Core.BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// Shares the same int array, so drawing through either surface changes both; the new
			// surface reports zero size.
			return new PdfBgraIntRenderingSurface(0, 0) { bitmap = bitmap };
		}

		internal override void PrepareOutputPixels()
		{
			byte r, g, b, a;

			if (FlattenOntoWhite)
			{
				for (int i = 0; i < bitmap.Length; i++)
				{
					r = (byte)((bitmap[i] >> 16) & 0xFF);
					g = (byte)((bitmap[i] >> 8) & 0xFF);
					b = (byte)((bitmap[i] & 0xFF));
					a = (byte)((bitmap[i] >> 24));

					if (a < 255)
					{
						// Fully transparent pixels become white; opaque pixels keep their colour.
						if (a == 0)
							r = g = b = 0xFF;
						else
						{
							// Same blend as the byte surface: with a = 128 and r = 100, (12800 +
							// 32640) >> 8 = 177.
							int divider = (256 - a) * 255;

							r = (byte)((a * r + divider) >> 8);
							g = (byte)((a * g + divider) >> 8);
							b = (byte)((a * b + divider) >> 8);
						}
					}

					// Blue 128 or above makes the int negative; the shifted fields never overlap,
					// so + acts as a bitwise OR.
					bitmap[i] = (b << 24) + (g << 16) + (r << 8) + 255;
				}

				// The flattened branch has already repacked every pixel, so the plain repack below
				// must not run again.
				return;
			}

			for (int i = 0; i < bitmap.Length; i++)
			{
				a = (byte)((bitmap[i] >> 24) & 0xFF);
				r = (byte)((bitmap[i] >> 16) & 0xFF);
				g = (byte)((bitmap[i] >> 8) & 0xFF);
				b = (byte)((bitmap[i] & 0xFF));

				// For example, 0x80102030 (A 0x80, R 0x10, G 0x20, B 0x30) becomes 0x30201080.
				bitmap[i] = (b << 24) + (g << 16) + (r << 8) + a;
			}
		}

		#region pixel-by-pixel operations

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			PdfBgraIntRenderingSurface cmdToken = new PdfBgraIntRenderingSurface(x, y, width, height);

			if (copyData)
			{
				for (int h = 0; h < height; h++)
				{
					// Offsets count ints, one per pixel, so unlike the byte surfaces there is no
					// factor of 4.
					Array.Copy(bitmap, (y - Bounds.Y1 + h) * PixelWidth + x - Bounds.X1, cmdToken.bitmap, h * width, width);
				}
			}

			return cmdToken;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// Packs the pre-output layout with alpha in the top byte, which PrepareOutputPixels
			// expects as input.
			int color = (a << 24) + (r << 16) + (g << 8) + b;

			for (int i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = color;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Reads the layout written by PrepareOutputPixels, with B in the top byte, and returns the
			// bytes in R, G, B, A order.
			int pixel = bitmap[y * PixelWidth + x];

			color[colorOffset] = (byte)((pixel >> 8) & 0xFF);
			color[colorOffset + 1] = (byte)((pixel >> 16) & 0xFF);
			color[colorOffset + 2] = (byte)((pixel >> 24) & 0xFF);
			color[colorOffset + 3] = (byte)(pixel & 0xFF);

			return channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int pixel = (color[colorOffset + 2] << 24) + (color[colorOffset + 1] << 16) + (color[colorOffset] << 8) + (color[colorOffset + 3]);

			bitmap[y * PixelWidth + x] = pixel;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			for (int i = 0; i < width; i++)
			{
				GetPixel(x + i, y, span, spanOffset);
				// Each pixel fills four bytes of span.
				spanOffset += 4;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int i = 0;
			while (width-- > 0)
			{
				// Pixel i reads from span bytes spanOffset + 4i through spanOffset + 4i + 3.
				SetPixel(x + i, y, span, spanOffset + i * 4);
				i++;
			}
		}

		#endregion

		#region sorteqe

		internal override void WriteRawPixels(Stream stream)
		{
			// Converts at most 8192 pixels per chunk into a 32768-byte buffer; 10000 pixels go out
			// as 8192 and then 1808, and an empty array writes nothing.
			const int limit = 2048 * 4;

			int bufferLeft = Math.Min(limit, bitmap.Length);
			int left = bitmap.Length;
			int index = 0;
			int count = 0;
			byte[] tempBuffer = new byte[limit * 4];

			while (left > 0)
			{
				count = 0;

				for (int i = 0; i < bufferLeft; i++)
				{
					// Bytes go out R, G, B, A, the same order GetPixel returns.
					tempBuffer[4 * count] = (byte)((bitmap[index] >> 8) & 0xFF);
					tempBuffer[4 * count + 1] = (byte)((bitmap[index] >> 16) & 0xFF);
					tempBuffer[4 * count + 2] = (byte)((bitmap[index] >> 24) & 0xFF);
					tempBuffer[4 * count + 3] = (byte)(bitmap[index] & 0xFF);

					index++;
					count++;
				}

				stream.Write(tempBuffer, 0, count * 4);

				left -= bufferLeft;
				bufferLeft = Math.Min(limit, left);
			}
		}

		internal override bool CanHold(int width, int height)
		{
			// Capacity is counted in ints, one per pixel.
			return width * height <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			// Replaces only the array; size and Bounds are left as they were.
			bitmap = (int[])data;
		}

		#endregion

		#region retrieve

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			int size = Bounds.Width * 4;

			// Buffer.BlockCopy counts offsets in bytes, so row y starts at y * Width * 4. For ints
			// packed B, G, R, A from high byte to low on a little-endian machine, the copied bytes
			// are A, R, G, B, and the left rotation below turns them into R, G, B, A.
			Buffer.BlockCopy(Bitmap, y * size, buffer, offset, size);

			byte temporary;
			for (int i = offset; i < size + offset; i += 4)
			{
				temporary = buffer[i];
				buffer[i] = buffer[i + 1];
				buffer[i + 1] = buffer[i + 2];
				buffer[i + 2] = buffer[i + 3];
				buffer[i + 3] = temporary;
			}
		}
		#endregion
	}
}
