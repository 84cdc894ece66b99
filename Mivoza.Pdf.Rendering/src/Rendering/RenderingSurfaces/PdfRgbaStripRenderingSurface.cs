/*
 * A strip surface with four channels per pixel, stored either as four bytes per pixel (T = byte)
 * or as one packed int per pixel; typeof(T) chooses between the two at runtime. Clear writes byte
 * pixels in R,G,B,A order and int pixels as A<<24|R<<16|G<<8|B. FinishRendering optionally
 * flattens onto white and, for ints, repacks each pixel as R<<24|G<<16|B<<8|A. The TIFF strip
 * writers and ReadProcessedImageLine emit one row per strip in RGBA byte order, swapping bytes on
 * the int path, and ToGrayAlphaSurface reduces byte pixels to luma plus alpha.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents the rendering surface that stores pixel data as separate red, green, blue and alpha channels which are accessible by rows.
	/// </summary>
	/// <typeparam name="T">The underlying type for red, green, blue and alpha channels.</typeparam>
	/// <seealso cref="Mivoza.Pdf.Rendering.RenderingSurfaces.PdfStripRenderingSurface&lt;T&gt;" />
	public class PdfRgbaStripRenderingSurface<T> : PdfStripRenderingSurface<T> where T : struct
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRgbaStripRenderingSurface{T}"/> class.
		/// </summary>
		/// <param name="width">width of the surface.</param>
		/// <param name="height">height of the surface.</param>
		public PdfRgbaStripRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRgbaStripRenderingSurface{T}"/> class.
		/// </summary>
		public PdfRgbaStripRenderingSurface()
			: this(0, 0, 0, 0)
		{
		}

		internal PdfRgbaStripRenderingSurface(int x, int y, int width, int height)
			: this(null, x, y, width, height)
		{
		}

		/// <summary>
		/// Any T other than byte takes the int path with one packed value per pixel, so pixelSize
		/// is 1 and each row is width ints long. The stream object is created before
		/// AllocateBitmap, so it receives the surface before its rows exist.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal PdfRgbaStripRenderingSurface(T[][] value, int x, int y, int width, int height)
			: base(value, x, y, width, height)
		{
			if (typeof(T) == typeof(byte))
			{
				surfaceStream = new RgbaByteStripSurfaceStream(this as PdfStripRenderingSurface<byte>);
				type = PdfRenderingSurfaceType.RgbaByte;
				pixelSize = 4;
			}
			else
			{
				surfaceStream = new RgbaIntStripSurfaceStream(this as PdfStripRenderingSurface<int>);
				type = PdfRenderingSurfaceType.RgbaInt;
				pixelSize = 1;
			}

			if (value == null)
			{
				AllocateBitmap(x, y, width, height);
			}

			hasAlphaChannel = true;
			channelCount = 4;
		}

		internal override void AllocateBitmap(int left, int top, int width, int height)
		{
			base.AllocateBitmap(left, top, width, height);
		}

		/// <summary>
		/// Clears surface with specified color.
		/// </summary>
		/// <param name="r">The red value.</param>
		/// <param name="g">The green value.</param>
		/// <param name="b">The blue value.</param>
		/// <param name="a">The alpha value.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Clear(byte r, byte g, byte b, byte a)
		{
			if (typeof(T) == typeof(byte))
			{
				byte[][] bitmap = Bitmap as byte[][];
				foreach (byte[] item in bitmap)
				{
					for (int index = 0; index < item.Length; index += 4)
					{
						item[index] = r;
						item[index + 1] = g;
						item[index + 2] = b;
						item[index + 3] = a;
					}
				}
			}
			else
			{
				// Packs as A<<24|R<<16|G<<8|B. For example, r = 255, g = b = 0 and a = 255 give
				// 0xFFFF0000, which is negative as an int.
				int value = (a << 24) + (r << 16) + (g << 8) + (b << 0);
				int[][] bitmap = Bitmap as int[][];
				foreach (int[] item in bitmap)
				{
					for (int i = 0; i < item.Length; i++)
					{
						item[i] = value;
					}
				}
			}
		}

		internal override void FinishRendering()
		{
			if (typeof(T) == typeof(byte))
			{
				// A fully transparent pixel becomes opaque white, and an opaque one is left as it
				// is. A partly transparent pixel is blended toward white with c' = (mask * c +
				// (256 - mask) * 255) >> 8 on each of its first three bytes. For mask 128 and c =
				// 0, f = 32640, so c' = 127.
				if (FlattenOntoWhite)
				{
					foreach (byte[] row in Bitmap as byte[][])
					{
						byte alpha, red, green, mask;
						int f;
						for (int index = 0; index < row.Length; index += 4)
						{
							mask = row[index + 3];
							if (mask < 255)
							{

								if (mask == 0)
								{
									row[index + 3] = row[index + 2] = row[index + 1] = row[index] = (byte)255;
								}
								else
								{
									alpha = row[index];
									red = row[index + 1];
									green = row[index + 2];
									f = (256 - mask) * 255;
									alpha = (byte)((mask * alpha + f) >> 8);
									red = (byte)((mask * red + f) >> 8);
									green = (byte)((mask * green + f) >> 8);

									row[index] = alpha;
									row[index + 1] = red;
									row[index + 2] = green;
									row[index + 3] = 255;
								}

							}
						}
					}
				}
			}
			else
			{
				// Int pixels arrive packed as A<<24|R<<16|G<<8|B, as Clear writes them, and both
				// branches below repack them as R<<24|G<<16|B<<8|A.
				byte R, G, B, A;
				int f;
				int[][] bitmap = Bitmap as int[][];

				if (FlattenOntoWhite)
				{
					for (int i = 0; i < bitmap.Length; i++)
					{
						int[] row = bitmap[i];
						for (int j = 0; j < row.Length; j++)
						{
							R = (byte)((row[j] >> 16) & 0xff);

							G = (byte)((row[j] >> 8) & 0xff);
							B = (byte)((row[j] >> 0) & 0xff);
							A = (byte)((row[j] >> 24) & 0xff);
							// Uses the same white blend as the byte path. Every pixel leaves this
							// branch with alpha 255, including fully opaque ones that are only
							// repacked.
							if (A < 255)
							{
								if (A == 0)
								{
									B = G = R = A = 255;
								}
								else
								{
									f = (256 - A) * 255;
									R = (byte)((A * R + f) >> 8);
									G = (byte)((A * G + f) >> 8);
									B = (byte)((A * B + f) >> 8);
								}

							}

							row[j] = (R << 24) + (G << 16) + (B << 8) + 255;
						}
					}
				}
				else
				{
					for (int i = 0; i < bitmap.Length; i++)
					{
						int[] row = bitmap[i];
						for (int j = 0; j < row.Length; j++)
						{
							A = (byte)((row[j] >> 24) & 0xff);
							R = (byte)((row[j] >> 16) & 0xff);
							G = (byte)((row[j] >> 8) & 0xff);
							B = (byte)((row[j] >> 0) & 0xff);
							row[j] = (R << 24) + (G << 16) + (B << 8) + A;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same shape check as the RGB surface, with pixelSize 4 for bytes or 1 for ints.
		/// </summary>
		internal override bool CanHold(int dataWidth, int dataHeight)
		{
			T[][] bitmap = Bitmap;
			return !(bitmap.Length < dataHeight || bitmap[0].Length < (dataWidth * pixelSize));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			var surface = new PdfRgbaStripRenderingSurface<T>(x, y, width, height);
			if (copyData)
			{
				if (typeof(T) == typeof(byte))
				{
					var data = Bitmap as byte[][];
					var newData = surface.Bitmap as byte[][];
					for (var i = 0; i < height; i++)
					{
						// Source coordinates are taken relative to this surface's Bounds origin.
						// With Bounds.X1 = 100 and x = 110, the copy starts at byte 40 of row y -
						// Bounds.Y1 + i. The requested region has to lie inside this surface.
						Array.Copy(data[y - Bounds.Y1 + i], (x - Bounds.X1) * 4, newData[i], 0, width * 4);
					}
				}
				else
				{
					var data = Bitmap as int[][];
					var newData = surface.Bitmap as int[][];
					for (var i = 0; i < height; i++)
					{
						Array.Copy(data[y - Bounds.Y1 + i], x - Bounds.X1, newData[i], 0, width);
					}
				}
			}
			return surface;
		}

		/// <summary>
		/// Works on byte pixels only, since the bitmap is read as byte[][]. Each pixel becomes two
		/// bytes, luma then alpha. The cast truncates, so pure red gives 76.245 and stores 76.
		/// </summary>
		internal PdfGrayAlphaStripRenderingSurface ToGrayAlphaSurface()
		{
			PdfGrayAlphaStripRenderingSurface surface = new PdfGrayAlphaStripRenderingSurface(Bounds.X1, Bounds.Y1, Bounds.Width, Bounds.Height);
			var bitmap = Bitmap as byte[][];
			var lumaBitmap = surface.Bitmap;
			int width = PixelWidth;
			int height = PixelHeight;

			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					// rgb to Luma conversion Y'= 0.299 R' + 0.587 G' + 0.114 B.
					lumaBitmap[i][2 * j] =
						(byte)((0.299 * bitmap[i][4 * j]) + (0.587 * bitmap[i][4 * j + 1]) + (0.114 * bitmap[i][4 * j + 2]));
					//Store alpha pixel
					lumaBitmap[i][2 * j + 1] = bitmap[i][4 * j + 3];
				}
			}
			return surface;
		}

		internal override void WriteStrips(Stream stream, int[] encodedBitmapSizes, int[] bitmapSizes)
		{
			if (typeof(T) == typeof(byte))
			{

				var data = Bitmap as byte[][];
				for (int i = 0; i < PixelHeight; i++)
				{
					// One row per strip: each entry gets the strip's start position and its
					// PixelWidth * 4 bytes.
					encodedBitmapSizes[i] = (int)stream.Position;
					stream.Write(data[i], 0, PixelWidth * 4);
					bitmapSizes[i] = PixelWidth * 4;
				}
			}
			else
			{
				var bitmap = Bitmap as int[][];
				byte[] rowBytes = new byte[PixelWidth * 4];
				byte temp;

				for (int i = 0; i < PixelHeight; i++)
				{
					// Buffer.BlockCopy copies ints in machine byte order. On a little-endian
					// machine, a pixel packed as R<<24|G<<16|B<<8|A, as FinishRendering leaves it,
					// arrives as A,B,G,R, and the two swaps below turn it into R,G,B,A.
					Buffer.BlockCopy(bitmap[i], 0, rowBytes, 0, PixelWidth * 4);

					for (int j = 0; j < rowBytes.Length; j += 4)
					{
						//ARGB => RGBA
						temp = rowBytes[j + 3];
						rowBytes[j + 3] = rowBytes[j + 0];
						rowBytes[j + 0] = temp;
						//GB exchange
						temp = rowBytes[j + 1];
						rowBytes[j + 1] = rowBytes[j + 2];
						rowBytes[j + 2] = temp;
					}

					encodedBitmapSizes[i] = (int)stream.Position;
					stream.Write(rowBytes, 0, PixelWidth * 4);
					bitmapSizes[i] = PixelWidth * 4;
				}
			}
		}

		internal override void WriteCompressedStrips(Stream stream, TiffCompression compression, int[] encodedBitmapSizes, int[] bitmapSizes)
		{
			int width = Bounds.Width * 4;
			int height = Bounds.Height;

			if (typeof(T) == typeof(byte))
			{
				var bitmap = Bitmap as byte[][];
				if (compression == TiffCompression.Deflate)
				{
					for (int i = 0; i < height; i++)
					{
						encodedBitmapSizes[i] = (int)stream.Position;
						// The MemoryStream is limited to the first width bytes of the row. The
						// stream is then set just past the encoded bytes, using the size
						// FlateEncode reports.
						var size = Filter.FlateEncode(new MemoryStream(bitmap[i], 0, width), stream);
						stream.Position = encodedBitmapSizes[i] + size;
						bitmapSizes[i] = (int)size;
					}
				}
				else
				{
					// Every compression other than Deflate is LZW-encoded, and the strip size is
					// the change in stream position.
					for (int i = 0; i < height; i++)
					{
						encodedBitmapSizes[i] = (int)stream.Position;
						var ms = new MemoryStream(bitmap[i], 0, width);
						new LzwFilter(new Mivoza.Pdf.Core.Cos.PdfCosDictionary()).Encode(ms, stream);

						bitmapSizes[i] = (int)(stream.Position - encodedBitmapSizes[i]);
					}
				}
			}
			else
			{
				byte temp;
				// One scratch row is reused for every strip. It holds Bounds.Width ints as bytes,
				// which the swaps below put into the same R,G,B,A order as WriteStrips.
				byte[] rowBytes = new byte[width];
				var bitmap = Bitmap as int[][];

				if (compression == TiffCompression.Deflate)
				{
					for (int i = 0; i < height; i++)
					{
						encodedBitmapSizes[i] = (int)stream.Position;
						Buffer.BlockCopy(bitmap[i], 0, rowBytes, 0, width);
						for (int j = 0; j < rowBytes.Length; j += 4)
						{
							//ARGB => RGBA
							temp = rowBytes[j + 3];
							rowBytes[j + 3] = rowBytes[j + 0];
							rowBytes[j + 0] = temp;
							//GB exchange
							temp = rowBytes[j + 1];
							rowBytes[j + 1] = rowBytes[j + 2];
							rowBytes[j + 2] = temp;
						}

						var size = Filter.FlateEncode(new MemoryStream(rowBytes), stream);
						stream.Position = encodedBitmapSizes[i] + size;
						bitmapSizes[i] = (int)size;
					}
				}
				else
				{
					for (int i = 0; i < height; i++)
					{
						encodedBitmapSizes[i] = (int)stream.Position;
						Buffer.BlockCopy(bitmap[i], 0, rowBytes, 0, width);
						for (int j = 0; j < rowBytes.Length; j += 4)
						{
							//ARGB => RGBA
							temp = rowBytes[j + 3];
							rowBytes[j + 3] = rowBytes[j + 0];
							rowBytes[j + 0] = temp;
							//GB exchange
							temp = rowBytes[j + 1];
							rowBytes[j + 1] = rowBytes[j + 2];
							rowBytes[j + 2] = temp;
						}

						var ms = new MemoryStream(rowBytes);
						new LzwFilter(new Mivoza.Pdf.Core.Cos.PdfCosDictionary()).Encode(ms, stream);

						bitmapSizes[i] = (int)(stream.Position - encodedBitmapSizes[i]);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// count is not consulted: one full row of Bounds.Width * 4 bytes is written at offset.
			int dataSize = Bounds.Width * 4;

			if (typeof(T) == typeof(byte))
			{
				Buffer.BlockCopy((Bitmap as byte[][])[y], 0, buffer, offset, dataSize);
			}
			else
			{
				Buffer.BlockCopy((Bitmap as int[][])[y], 0, buffer, offset, dataSize);

				//ARGB => RGBA
				byte temp;
				// The swaps run in place over the copied bytes, from offset to offset + dataSize.
				for (int index = offset; index < dataSize + offset; index += 4)
				{
					//swap a
					temp = buffer[index + 3];
					buffer[index + 3] = buffer[index + 0];
					buffer[index + 0] = temp;
					//swap g & b
					temp = buffer[index + 1];
					buffer[index + 1] = buffer[index + 2];
					buffer[index + 2] = temp;
				}
			}
		}
	}
}
