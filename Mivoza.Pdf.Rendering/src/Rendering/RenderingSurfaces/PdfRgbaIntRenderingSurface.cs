/*
 * Holds an RGBA image as one int per pixel in a flat array, row after row, placed at the origin
 * given by Bounds. Every constructor ends in Initialize, which sets size, color space and Bounds,
 * and either keeps a caller's array as given or allocates one when it is null. GetPixel, SetPixel,
 * GetSpan and SetSpan pack and unpack the four exchanged bytes with the first byte in the low
 * bits. Clear packs a, r, g, b from the top byte down, and PrepareOutputPixels reads that same
 * order. PrepareOutputPixels then rewrites every int in place into an output layout, which
 * WriteRawPixels and ReadProcessedImageLine turn into bytes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// One int per pixel, with R in the low byte and A in the high byte, until PrepareOutputPixels repacks
	/// the array as R, G, B, A from high byte to low.
	/// </summary>
	public class PdfRgbaIntRenderingSurface : PdfIntRenderingSurface
	{
		#region ctor

		public PdfRgbaIntRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		public PdfRgbaIntRenderingSurface()
		{
			AllocateBitmap(0, 0, 0, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRgbaIntRenderingSurface(int[] bitmap, int x, int y, int width, int height)
		{
			// The given array is kept, not copied, so the caller and the surface share pixels; a
			// null array makes Initialize allocate one.
			Initialize(bitmap, x, y, width, height);
		}

		internal PdfRgbaIntRenderingSurface(int x, int y, int width, int height)
		{
			AllocateBitmap(x, y, width, height);
		}

		#endregion

		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			// AllocateBitmap always allocates a fresh zeroed array.
			Initialize(new int[width * height], x, y, width, height);
		}

		internal void Initialize(int[] bitmap, int x, int y, int width, int height)
		{
			// A non-null array is taken without checking that it has width * height entries.
			hasAlphaChannel = true; PixelWidth = width; PixelHeight = height; this.bitmap = bitmap;

			if (bitmap == null)
			{
				this.bitmap = new int[width * height];
			}

			channelCount = 4; colorSpace = new Graphics.PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbaInt;
			Bounds = new Core.BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// The (0, 0) constructor allocates an empty array, which is then replaced, so both
			// surfaces share one int array while the new one keeps zero size and bounds.
			return new PdfRgbaIntRenderingSurface(0, 0) { bitmap = bitmap };
		}

		internal override void PrepareOutputPixels()
		{
			byte r, g, b, a;

			if (FlattenOntoWhite)
			{
				for (int i = 0; i < bitmap.Length; i++)
				{
					// Alpha is read from the top byte, and r, g and b from the three bytes below
					// it.
					r = (byte)((bitmap[i] >> 16) & 0xFF);
					g = (byte)((bitmap[i] >> 8) & 0xFF);
					b = (byte)((bitmap[i] & 0xFF));
					a = (byte)((bitmap[i] >> 24));

					if (a < 255)
					{
						// As in PdfBgraIntRenderingSurface, transparent and partially transparent pixels
						// become opaque after blending.
						if (a == 0)
							a = b = g = r = 0xFF;
						else
						{
							// Example with a = 64 and r = 200: (12800 + 192 * 255) >> 8 = 61760 >>
							// 8 = 241.
							int divider = (256 - a) * 255;

							r = (byte)((a * r + divider) >> 8);
							g = (byte)((a * g + divider) >> 8);
							b = (byte)((a * b + divider) >> 8);
							a = 0xFF;
						}
					}

					// Packs with R in the top byte and alpha in the low byte.
					bitmap[i] = (r << 24) + (g << 16) + (b << 8) + a;
				}

				return;
			}

			// Without flattening, each int is rotated one byte left, so the top byte moves to the
			// bottom: 0x80112233 becomes 0x11223380. A second call rotates again.
			for (int i = 0; i < bitmap.Length; i++)
			{
				a = (byte)((bitmap[i] >> 24) & 0xFF);
				r = (byte)((bitmap[i] >> 16) & 0xFF);
				g = (byte)((bitmap[i] >> 8) & 0xFF);
				b = (byte)((bitmap[i] & 0xFF));

				bitmap[i] = (r << 24) + (g << 16) + (b << 8) + a;
			}
		}

		#region pixel-by-pixel operations

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			PdfRgbaIntRenderingSurface surface = new PdfRgbaIntRenderingSurface(x, y, width, height);

			if (copyData)
			{
				for (int h = 0; h < height; h++)
				{
					// Offsets count ints, one per pixel, relative to Bounds; the region must lie
					// inside this surface or Array.Copy throws.
					Array.Copy(bitmap, (y - Bounds.Y1 + h) * PixelWidth + x - Bounds.X1, surface.bitmap, h * width, width);
				}
			}

			return surface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// Example: (r, g, b, a) = (255, 0, 0, 255) gives 0xFFFF0000, which is negative as an
			// int; only the bit pattern matters.
			int color = (a << 24) + (r << 16) + (g << 8) + b;

			for (int i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = color;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int pixel = bitmap[y * PixelWidth + x];

			// Unpacks low byte first, so the byte order matches the int layout in memory on
			// little-endian hosts.
			color[colorOffset] = (byte)(pixel & 0xFF); 
			color[colorOffset + 1] = (byte)((pixel >> 8) & 0xFF);
			color[colorOffset + 2] = (byte)((pixel >> 16) & 0xFF);
			color[colorOffset + 3] = (byte)((pixel >> 24) & 0xFF);

			return channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// Packs the bytes in the same order GetPixel unpacks them, so SetPixel followed by
			// GetPixel returns the same four bytes.
			int pixel = (color[colorOffset + 3] << 24) + (color[colorOffset + 2] << 16) + (color[colorOffset + 1] << 8) +color[colorOffset];

			bitmap[y * PixelWidth + x] = pixel;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int pixel = 0;
			// Each pixel takes four span bytes, so the span needs 4 * width bytes from spanOffset.
			for (int i = 0; i < width; i++)
			{
				pixel = bitmap[y * PixelWidth + x + i];

				span[spanOffset] = (byte)(pixel & 0xFF);
				span[spanOffset + 1] = (byte)((pixel >> 8) & 0xFF);
				span[spanOffset + 2] = (byte)((pixel >> 16) & 0xFF);
				span[spanOffset + 3] = (byte)((pixel >> 24) & 0xFF);
				spanOffset += 4;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int i = 0;
			int pixel = 0;
			// width counts down to zero while i walks the destination pixels from x.
			while (width-- > 0)
			{
				pixel = (span[spanOffset + 3] << 24) + (span[spanOffset + 2] << 16) + (span[spanOffset + 1] << 8) + span[spanOffset];
				bitmap[y * PixelWidth + x + i] = pixel;
				i++;
				spanOffset += 4;
			}
		}

		#endregion

		#region sorteqe

		internal override void WriteRawPixels(Stream stream)
		{
			// Chunks of 8192 pixels, serialized as four bytes each, low byte first.
			const int limit = 8192;

			// An empty bitmap makes both counts zero, so the loop never runs and nothing is
			// written.
			int bufferLeft = Math.Min(limit, bitmap.Length);
			int itemsLeft = bitmap.Length;
			int startIndex = 0;
			byte[] tempBuffer = new byte[limit * 4];

			// Example: 20000 pixels are written in chunks of 8192, 8192 and 3616, reusing one
			// 32768-byte buffer.
			while (itemsLeft > 0)
			{
				int i;
				for (i = 0; i < bufferLeft; i++)
				{
					tempBuffer[4 * i] = (byte)(bitmap[startIndex + i] & 0xFF);
					tempBuffer[4 * i + 1] = (byte)((bitmap[startIndex + i] >> 8) & 0xFF);
					tempBuffer[4 * i + 2] = (byte)((bitmap[startIndex + i] >> 16) & 0xFF);
					tempBuffer[4 * i + 3] = (byte)((bitmap[startIndex + i] >> 24) & 0xFF);
				}

				stream.Write(tempBuffer, 0, i * 4);

				// startIndex must advance by the chunk size, or the same pixels would be written
				// again.
				startIndex += bufferLeft;
				itemsLeft -= bufferLeft;
				bufferLeft = Math.Min(limit, itemsLeft);
			}
		}

		internal override bool CanHold(int width, int height)
		{
			// Counts ints, one per pixel: 10 by 10 pixels need 100 entries.
			return width * height <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			bitmap = (int[])data;
		}

		#endregion

		#region retrieve

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// Buffer.BlockCopy counts in bytes, so a row of Bounds.Width ints is Bounds.Width * 4
			// bytes and row y starts at y * size.
			int size = Bounds.Width * 4;

			Buffer.BlockCopy(Bitmap, y * size, buffer, offset, size);

			// Example on a little-endian host: the int 0x11223380 lies in memory as 80 33 22 11
			// and leaves as 11 22 33 80, its bytes from high to low.
			byte temporary;
			for (int i = offset; i < size + offset; i += 4)
			{
				// Reverses the four bytes of each pixel: byte 0 swaps with byte 3, and byte 1 with
				// byte 2.
				temporary = buffer[i + 3];
				buffer[i + 3] = buffer[i];
				buffer[i] = temporary;
				temporary = buffer[i + 1];
				buffer[i + 1] = buffer[i + 2];
				buffer[i + 2] = temporary;
			}
		}

		#endregion
	}
}
