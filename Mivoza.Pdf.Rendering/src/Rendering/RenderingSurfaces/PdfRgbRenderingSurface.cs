using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging.Tiff;
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Core.Filters; 
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents an output rendering surface with 24 bits per pixel RGB color space and 8 bits per channel.
	/// </summary>
	public class PdfRgbRenderingSurface : PdfByteRenderingSurface
	{
		/// <summary>
		/// Initializes instance of <see cref="PdfRgbRenderingSurface"/> class for off-screen rendering.
		/// </summary>
		/// <param name="width">The width of rendering area in pixels.</param>
		/// <param name="height">The height of rendering area in pixels.</param>
		public PdfRgbRenderingSurface(int width, int height) : this(0, 0, width, height)
		{
			hasAlphaChannel = false;
		}

		/// <summary>
		/// Initializes instance of <see cref="PdfRgbRenderingSurface"/> class.
		/// </summary>
		public PdfRgbRenderingSurface()
		{
			AllocateBitmap(0, 0, 0, 0);
		}

		internal PdfRgbRenderingSurface(int x, int y, int width, int height)
		{
			AllocateBitmap(x, y, width, height);
		}

		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			PixelWidth = width;
			PixelHeight = height;

			// There are three bytes per pixel and no alpha; a width of 0 or height of 0 gives an
			// empty array.
			bitmap = new byte[width * height * 3];
			channelCount = 3;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.RgbByte;
			Bounds = new BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
			Painter = new RgbBytePainter(this);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// The copy shares this bitmap array rather than cloning it, so writes through either
			// surface are seen by both.
			return new PdfRgbRenderingSurface(0, 0) { bitmap = bitmap };
		}

		internal override int GetStripByteCount()
		{
			return Bounds.Height * Bounds.Width * 3;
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
			// The compatible surface is RGBA, so the RGB source gains an alpha byte that is always
			// set to 255, fully opaque.
			PdfRgbaByteRenderingSurface result = new PdfRgbaByteRenderingSurface(x, y, width, height);

			if (copyData)
			{
				int k = 0;
				int j = 0;
				for (int i = 0; i < height; i++)
				{
					for (int l = 0; l < width; l++)
					{
						// The source index uses the full surface width (idHandle) and adds x and
						// y, while the target index is local to the new width. For example, with
						// idHandle 100, x=10, y=2, i=0, l=0, j = 3 * 210 = 630.
						j = 3 * ((i + y) * PixelWidth + (l + x));
						k = 4 * (i * width + l);

						result.Bitmap[k] = bitmap[j];
						result.Bitmap[k + 1] = bitmap[j + 1];
						result.Bitmap[k + 2] = bitmap[j + 2];
						result.Bitmap[k + 3] = 255;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Clears surface with specified color.
		/// </summary>
		/// <param name="r">Red color byte component.</param>
		/// <param name="g">Green color byte component.</param>
		/// <param name="b">Blue color byte component.</param>
		/// <param name="a">Alpha color component, ignored in this case.</param>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			// The step is 3 and alpha is ignored; this assumes the bitmap length is a multiple of
			// 3, which AllocateBitmap guarantees.
			for (int i = 0; i < bitmap.Length; i += 3)
			{
				bitmap[i] = r;
				bitmap[i + 1] = g;
				bitmap[i + 2] = b;
			}
		}

		/// <summary>
		/// Gets pixel color with specified coordinates.
		/// </summary>
		/// <param name="x">Horizontal coordinate of a pixel.</param>
		/// <param name="y">Vertical coordinate of a pixel.</param>
		/// <param name="color">Pixel color, 4 bytes length.</param>
		/// <param name="colorOffset">Start index of a color in color buffer.</param>
		/// <returns>Number of color channels of the surface.</returns>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int offset = 3 * (y * PixelWidth + x);
			Array.Copy(bitmap, offset, color, colorOffset, 3);
			// Callers receive four bytes per pixel, so the missing alpha is filled with 255. The
			// color buffer therefore needs colorOffset + 4 bytes.
			color[colorOffset + 3] = 255;

			// The value returned is 3, the stored channel count, even though four bytes were
			// written.
			return channelCount;
		}

		/// <summary>
		/// Sets pixel color with specified coordinates.
		/// </summary>
		/// <param name="x">Horizontal coordinate of a pixel.</param>
		/// <param name="y">Vertical coordinate of a pixel.</param>
		/// <param name="color">Pixel color, 3 bytes length.</param>
		/// <param name="colorOffset">Start index of a color in color buffer.</param>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int offset = 3 * (y * PixelWidth + x);
			Array.Copy(color, colorOffset, bitmap, offset, 3);
		}

		/// <summary>
		/// Gets span of pixels with specified parameters.
		/// </summary>
		/// <param name="x">Horizontal coordinate of the first pixel.</param>
		/// <param name="y">Vertical coordinate of the span.</param>
		/// <param name="width">Number of pixels in the span.</param>
		/// <param name="span">Buffer receiving the pixels, 4 bytes per pixel.</param>
		/// <param name="spanOffset">Start index in the span buffer.</param>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int position = 3 * (y * PixelWidth + x);

			for (int i = 0; i < width; i++)
			{
				// The span holds four bytes per pixel but the bitmap holds three, so the two
				// positions advance at different rates.
				Array.Copy(bitmap, position, span, spanOffset, 3);
				span[spanOffset + 3] = 255;

				position += 3;
				spanOffset += 4;
			}
		}

		/// <summary>
		/// Sets span of pixels with specified parameters.
		/// </summary>
		/// <param name="x">Horizontal coordinate of the first pixel.</param>
		/// <param name="y">Vertical coordinate of the span.</param>
		/// <param name="width">Number of pixels in the span.</param>
		/// <param name="span">Buffer holding the pixels, 4 bytes per pixel.</param>
		/// <param name="spanOffset">Start index in the span buffer.</param>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int position = 3 * (y * PixelWidth + x);

			for (int i = 0; i < width; i++)
			{
				// The alpha byte of each span pixel is skipped and dropped.
				Array.Copy(span, spanOffset, bitmap, position, 3);

				spanOffset += 4;
				position += 3;
			}
		}

		internal override void WriteRawPixels(Stream stream)
		{
			stream.Write(bitmap, 0, PixelWidth * PixelHeight * 3);
		}

		internal override bool CanHold(int width, int height)
		{
			// The surface can be reused for the given size only when the existing array already
			// has enough bytes.
			return width * height * 3 <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			bitmap = (byte[])data;
		}

		internal override void WriteStrips(Stream stream, int[] offsets, int[] lengths)
		{
			int length = Bounds.Width * 3;
			int height = Bounds.Height;
			byte[] bitmap = Bitmap;

			stream.Write(bitmap, 0, length * height);
		}

		internal override void WriteCompressedStrips(Stream stream, TiffCompression compression, int[] offsets, int[] lengths)
		{
			byte[] bitmap = Bitmap;

			long count;

			// The flate branch moves the stream position to just past the number of bytes the
			// encoder reports. Every other compression value falls through to LZW.
			if ((int)compression == 0x80B2)
			{
				long start = stream.Position;
				count = Filter.FlateEncode(new MemoryStream(bitmap), stream);
				stream.Position = start + count;
			}
			else
			{
				MemoryStream memory = new MemoryStream(bitmap);
				new LzwFilter(new PdfCosDictionary()).Encode(memory, stream);
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			var bitmap = Bitmap;
			int length = Bounds.Width * 3;

			Buffer.BlockCopy(bitmap, y * length, buffer, offset, length);
		}
	}
}
