/*
 * Keeps an 8-bit gray image as one byte per pixel, row by row, but presents it to callers as
 * gray-then-alpha pairs. Reads add an alpha of 255 after each gray byte, and writes take only the
 * gray byte of each pair, so span buffers need two bytes per pixel. Pixel and span coordinates are
 * relative to the bitmap. CreateCompatibleSurface, Extract and Merge take boxes in the space of
 * Bounds and subtract its origin.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	public class PdfGrayscaleByteRenderingSurface : PdfByteRenderingSurface
	{
		public PdfGrayscaleByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
			// Only this public constructor clears hasAlphaChannel; the internal constructor with
			// an origin leaves it as it is.
			hasAlphaChannel = false;
		}

		public PdfGrayscaleByteRenderingSurface()
		{
			AllocateBitmap(0, 0, 0, 0);
		}

		internal PdfGrayscaleByteRenderingSurface(int x, int y, int width, int height)
		{
			AllocateBitmap(x, y, width, height);
		}

		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			// channelCount is 2 although the array holds one byte per pixel, matching the
			// gray-plus-alpha pairs that GetPixel and the span methods exchange.
			PixelWidth = width; PixelHeight = height; bitmap = new byte[width * height]; channelCount = 2;
			colorSpace = new Graphics.PdfGrayColorSpace();
			type = PdfRenderingSurfaceType.Gray8;
			Bounds = new Core.BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// The new surface shares this array by reference, but the 0x0 constructor leaves its
			// PixelWidth, PixelHeight and Bounds at zero.
			return new PdfGrayscaleByteRenderingSurface(0, 0) { bitmap = bitmap };
		}

		#region pixel-by-pixel operations

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			NChannelRenderingSurface surface = new NChannelRenderingSurface(x, y, width, height, 2);

			if (copyData)
			{
				for (int h = 0; h < height; h++)
				{
					for (int w = 0; w < width; w++)
					{
						// x and y are in Bounds coordinates: with Bounds.X1 = 10 and x = 12, the
						// first column reads source column 2.
						surface.Bitmap[(h * width + w) * 2] = bitmap[(y - Bounds.Y1 + h) * PixelWidth + (x - Bounds.X1 + w)];
						surface.Bitmap[(h * width + w) * 2 + 1] = 255;
					}
				}
			}

			return surface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// Alpha is ignored and the gray value is the truncated mean, so (255, 0, 0) gives 85.
			byte value = (byte)((r + g + b) / 3);

			for (int i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			color[colorOffset] = bitmap[y * PixelWidth + x];
			color[colorOffset + 1] = 255;
			return channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			bitmap[y * PixelWidth + x] = color[colorOffset];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			for (int i = 0; i < width; i++)
			{
				span[spanOffset] = bitmap[y * PixelWidth + x + i];
				span[spanOffset + 1] = 255;
				spanOffset += 2;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			for (int i = 0; i < width; i++)
			{
				bitmap[y * PixelWidth + x + i] = span[spanOffset];
				// Advances two bytes per pixel to skip the alpha byte in each pair of the span.
				spanOffset += 2;
			}
		}

		#endregion

		#region sorteqe

		internal override void WriteRawPixels(Stream stream)
		{
			// Writes exactly PixelWidth * PixelHeight bytes, so a longer buffer attached through
			// ReplaceBitmap is written only up to that length.
			stream.Write(bitmap, 0, PixelWidth * PixelHeight);
		}

		internal override bool CanHold(int width, int height)
		{
			// Compares byte capacity only, so a buffer sized for 20x10 also holds 10x20.
			return width * height <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			// Sizes and Bounds are not updated, and a non-byte[] argument throws
			// InvalidCastException.
			bitmap = (byte[])data;
		}

		internal PdfGrayscaleByteRenderingSurface Extract(Core.BoundingBox bounds)
		{
			// When the box equals Bounds exactly, the same instance is returned rather than a
			// copy.
			if (bounds.X1 == Bounds.X1)
			{
				if (bounds.Y1 == Bounds.Y1)
				{
					if (bounds.X2 == Bounds.X2)
					{
						if (bounds.Y2 == Bounds.Y2)
						{
							return this;
						}
					}
				}
			}

			var result = new PdfGrayscaleByteRenderingSurface(bounds.Width, bounds.Height);

			int height = bounds.Height;
			int width = bounds.Width;
			int offsetY = bounds.Y1 - Bounds.Y1;

			for (int y = 0; y < height; y++)
			{
				// Copies one row of width bytes per y, using Bounds.Width as the source stride, so
				// bounds must lie within Bounds.
				Buffer.BlockCopy(bitmap, (y + offsetY) * Bounds.Width + bounds.X1 - Bounds.X1, result.bitmap, y * width, width);
			}

			return result;
		}

		/// <summary>
		/// Builds a new surface covering bounds from the per-pixel product of the two surfaces,
		/// scaled to 0..255; bounds is read in both surfaces' coordinates, so it must lie inside
		/// both.
		/// </summary>
		internal PdfGrayscaleByteRenderingSurface Merge(PdfGrayscaleByteRenderingSurface surface, Core.BoundingBox bounds)
		{
			int newHeight = bounds.Height, newWidth = bounds.Width;
			PdfGrayscaleByteRenderingSurface result = new PdfGrayscaleByteRenderingSurface(newWidth, newHeight);

			int offsetX = bounds.X1 - Bounds.X1;
			int offsetY = bounds.Y1 - Bounds.Y1;
			int w1 = Bounds.Width;

			int offsetX1 = bounds.X1 - surface.Bounds.X1;
			int offsetY1 = bounds.Y1 - surface.Bounds.Y1;
			int w2 = surface.Width;

			int x1, x2, y1, y2;

			for (int y = 0; y < newHeight; y++)
			{
				for (int x = 0; x < newWidth; x++)
				{
					x1 = x + offsetX1;
					x2 = x + offsetX;
					y1 = y + offsetY1;
					y2 = y + offsetY;

					// 0 in either gives 0, and 255 in one passes the other through; otherwise (255
					// + a*b) >> 8 is used, so 128 and 128 give (255 + 16384) >> 8 = 64.
					if (bitmap[y2 * w1 + x2] == 0 || surface.bitmap[y1 * w2 + x1] == 0)
						result.bitmap[y * newWidth + x] = 0;
					else if (bitmap[y2 * w1 + x2] == 255)
						result.bitmap[y * newWidth + x] = surface.bitmap[y1 * w2 + x1];
					else if (surface.bitmap[y1 * w2 + x1] == 255)
						result.bitmap[y * newWidth + x] = bitmap[y2 * w1 + x2];
					else result.bitmap[y * newWidth + x] = (byte)((0xff + bitmap[y2 * w1 + x2] * surface.bitmap[y1 * w2 + x1]) >> 8);
				}
			}

			return result;
		}

		#endregion

		#region retrieve

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// Copies one full row of Bounds.Width bytes starting at y * Bounds.Width, as single
			// gray bytes without the alpha pairs that GetSpan produces.
			int size = Bounds.Width;

			Buffer.BlockCopy(Bitmap, y * size, buffer, offset, size);
		}

		#endregion
	}
}
