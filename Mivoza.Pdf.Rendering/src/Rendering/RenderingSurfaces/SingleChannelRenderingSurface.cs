/*
 * Stores a one-channel 8-bit image as a plain byte array of width * height, row by row. Its pixel
 * and span methods move one byte per pixel, so spans copy directly with Array.Copy. Coordinates
 * are relative to the bitmap, except in CreateCompatibleSurface, which takes a box in the space of
 * Bounds.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SingleChannelRenderingSurface : PdfByteRenderingSurface
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SingleChannelRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SingleChannelRenderingSurface(int x, int y, int width, int height)
		{
			// Bounds spans (x, y) to (x + width, y + height), and no surface type is assigned
			// here.
			PixelWidth = width; PixelHeight = height; bitmap = new byte[width * height]; channelCount = 1;
			colorSpace = new Graphics.PdfGrayColorSpace();
			Bounds = new Core.BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// Shares this array by reference, while the 0x0 constructor leaves the copy's sizes
			// and Bounds at zero.
			return new SingleChannelRenderingSurface(0, 0) { bitmap = bitmap };
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			SingleChannelRenderingSurface surface = new SingleChannelRenderingSurface(x, y, width, height);

			if (copyData)
			{
				for (int h = 0; h < height; h++)
				{
					// With Bounds at (0, 0), PixelWidth 100, x = 5 and y = 3, row h = 0 starts
					// copying at index 305.
					Array.Copy(bitmap, (y - Bounds.Y1 + h) * PixelWidth + x - Bounds.X1, surface.bitmap, h * width, width);
				}
			}

			return surface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// Alpha is ignored; the value is the truncated mean of r, g and b.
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
			Array.Copy(bitmap, y * PixelWidth + x, span, spanOffset, width);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			Array.Copy(span, spanOffset, bitmap, y * PixelWidth + x, width);
		}

		internal override void WriteRawPixels(Stream stream)
		{
			// Writes the whole array, which may be larger than width * height if a bigger buffer
			// was attached through ReplaceBitmap.
			stream.Write(bitmap, 0, bitmap.Length);
		}

		internal override bool CanHold(int width, int height)
		{
			// Compares byte capacity only, so any shape with no more pixels fits.
			return width * height <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			// Sizes and Bounds stay unchanged, and a non-byte[] argument throws
			// InvalidCastException.
			bitmap = (byte[])data;
		}
	}
}
