/*
 * Holds an RGBA image as a flat byte array, four bytes per pixel, row after row, placed at the
 * origin given by Bounds. Every constructor goes through AllocateBitmap, which sets size, buffer,
 * color space and Bounds together. Pixel and span calls index in local coordinates with y *
 * PixelWidth + x and exchange bytes in the stored R, G, B, A order, so they are plain copies.
 * CreateCompatibleSurface instead takes coordinates in the same space as Bounds.
 * PrepareOutputPixels can flatten transparency onto white in place, and WriteRawPixels and
 * ReadProcessedImageLine copy the bytes out as stored.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Stores four bytes per pixel in R, G, B, A order, row after row.
	/// </summary>
	public class PdfRgbaByteRenderingSurface : PdfByteRenderingSurface
	{
		public PdfRgbaByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		public PdfRgbaByteRenderingSurface()
		{
			AllocateBitmap(0, 0, 0, 0);
		}

		internal PdfRgbaByteRenderingSurface(int x, int y, int width, int height)
		{
			AllocateBitmap(x, y, width, height);
		}

		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			// The buffer holds width * height * 4 bytes, so 10 by 3 pixels gives 120; it starts
			// zeroed, so every pixel is transparent black until cleared or drawn.
			hasAlphaChannel = true; PixelWidth = width; PixelHeight = height; bitmap = new byte[width * height * 4]; channelCount = 4;
			colorSpace = new Graphics.PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbaByte;
			Bounds = new Core.BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// The (0, 0) constructor allocates an empty array, which is then replaced, so both
			// surfaces write the same bytes while the new one keeps zero width, height and bounds.
			return new PdfRgbaByteRenderingSurface(0, 0) { bitmap = bitmap };
		}

		internal override void PrepareOutputPixels()
		{
			// Blends in place onto white with (a*c + (256-a)*255) >> 8; fully opaque pixels are
			// left unchanged, and fully transparent ones become opaque white.
			if (FlattenOntoWhite)
			{
				int result;
				byte r, g, b, a;

				for (int i = 0; i < bitmap.Length; i += 4)
				{
					a = bitmap[i + 3];

					if (a < 255)
					{
						if (a == 0)
							bitmap[i] = bitmap[i + 1] = bitmap[i + 2] = bitmap[i + 3] = 0xFF;
						else
						{
							r = bitmap[i];
							g = bitmap[i + 1];
							b = bitmap[i + 2];

							// Example with a = 128: a channel of 0 becomes (0 + 128 * 255) >> 8 =
							// 127, and a channel of 255 becomes (32640 + 32640) >> 8 = 255.
							result = (256 - a) * 255;

							r = (byte)(((a * r) + result) >> 8);
							g = (byte)(((a * g) + result) >> 8);
							b = (byte)(((a * b) + result) >> 8);

							bitmap[i] = r;
							bitmap[i + 1] = g;
							bitmap[i + 2] = b;
							bitmap[i + 3] = 255;
						}
					}
				}
			}
		}

		#region pixel-by-pixel operations

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			// x and y are in the same space as Bounds, so the source row is y - Bounds.Y1 + h; the
			// region must lie inside this surface or Array.Copy throws.
			PdfRgbaByteRenderingSurface surface = new PdfRgbaByteRenderingSurface(x, y, width, height);

			if (copyData)
			{
				for (int h = 0; h < height; h++)
				{
					// Offsets are in pixels times four, because each pixel spans four bytes.
					Array.Copy(bitmap, ((y - Bounds.Y1 + h) * PixelWidth + (x - Bounds.X1)) * 4, surface.bitmap, h * width * 4, width * 4);
				}
			}

			return surface;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			for (int i = 0; i < bitmap.Length; i += 4)
			{
				bitmap[i] = r;
				bitmap[i + 1] = g;
				bitmap[i + 2] = b;
				bitmap[i + 3] = a;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// color needs room for four bytes from colorOffset.
			int offset = 4 * (y * PixelWidth + x);
			Array.Copy(bitmap, offset, color, colorOffset, 4);
			return channelCount;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int offset = 4 * (y * PixelWidth + x);
			Array.Copy(color, colorOffset, bitmap, offset, 4);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int offset = 4 * (y * PixelWidth + x);
			// width pixels mean 4 * width bytes, so both arrays need that many bytes from their
			// offsets.
			Array.Copy(bitmap, offset, span, spanOffset, 4 * width);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int offset = 4 * (y * PixelWidth + x);
			Array.Copy(span, spanOffset, bitmap, offset, 4 * width);
		}
		#endregion

		#region sorteqe

		internal override void WriteRawPixels(Stream stream)
		{
			// Writes PixelWidth * PixelHeight * 4 bytes, so the tail of a larger array attached
			// through ReplaceBitmap is not written.
			stream.Write(bitmap, 0, PixelWidth * PixelHeight * 4);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void AdjustAlpha(byte alpha)
		{
			// Example: a = 255 with alpha = 128 gives (32640 + 255) >> 8 = 128.
			for (int i = 0; i < bitmap.Length; i += 4)
			{
				// Scales alpha by alpha/255, approximated as (a*alpha + 255) >> 8; alpha=255 keeps
				// every value.
				bitmap[i + 3] = (byte)(((bitmap[i + 3] * alpha) + 0xFF) >> 8);
			}
		}

		public override void ConvertFromBgra()
		{
			byte temporary;
			for (int i = 0; i < bitmap.Length; i += 4)
			{
				// Swaps the first and third byte of each pixel, turning B,G,R,A into R,G,B,A.
				temporary = bitmap[i];
				bitmap[i] = bitmap[i + 2];
				bitmap[i + 2] = temporary;
			}
		}

		internal override bool CanHold(int width, int height)
		{
			// Example: 10 by 10 pixels need 400 bytes.
			return width * height * 4 <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			// The array is attached as is, with no copy or size check, and PixelWidth, PixelHeight
			// and Bounds stay unchanged.
			bitmap = (byte[])data;
		}

		internal PdfGrayAlphaRenderingSurface ToGrayAlphaSurface()
		{
			// The new surface takes the same origin and size, so its bounds line up with this one.
			var surface = new PdfGrayAlphaRenderingSurface(Bounds.X1, Bounds.Y1, Bounds.Width, Bounds.Height);
			byte[] destinationBitmap = surface.Bitmap;

			int oper = PixelHeight * PixelWidth;

			// Luminance uses the weights 0.299, 0.587 and 0.114, and the cast truncates. Alpha is
			// copied into the second byte of each output pair.
			for (int i = 0; i < oper; i++)
			{
				// Example: pure red (255, 0, 0) gives 0.299 * 255 = 76.245, stored as 76.
				destinationBitmap[i * 2] = (byte)(0.299 * bitmap[i * 4] + 0.587 * bitmap[i * 4 + 1] + 0.114 * bitmap[i * 4 + 2]);
				destinationBitmap[i * 2 + 1] = bitmap[i * 4 + 3];
			}

			return surface;
		}

		#endregion

		#region retrieve

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// Rows are Bounds.Width * 4 bytes apart, so row y starts at y * size and one whole row
			// is copied.
			int size = Bounds.Width * 4;

			Buffer.BlockCopy(Bitmap, y * size, buffer, offset, size);
		}

		#endregion
	}
}
