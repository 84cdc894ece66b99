/*
 * Stores pixels in memory as four bytes each, in B, G, R, A order, and converts to R, G, B, A
 * order at its edges. The pixel and span accessors read and write in R, G, B, A order, swapping
 * the first and third byte on the way. PrepareOutputPixels rewrites the array in place for output,
 * and WriteRawPixels and ReadProcessedImageLine produce reordered copies. When FlattenOntoWhite is
 * set, the flattening steps blend translucent pixels onto white. The byte array is the only pixel
 * state, and CreateSharedBitmapSurface and ReplaceBitmap can make it shared with, or taken from,
 * other code.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents storage in memory for pixels data with arrangement of alpha, blue, green and red components in 4-byte array.
	/// </summary>
	public class PdfBgraByteRenderingSurface : PdfByteRenderingSurface
	{
		#region constructors

		/// <summary>
		/// Creates new instance of BRGA 4-byte rendering surface.
		/// </summary> 
		/// <param name="width">Rendering surface width in pixels.</param>
		/// <param name="height">Rendering surface height in pixels.</param>
		public PdfBgraByteRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Creates new instance of BRGA 4-byte rendering surface.
		/// </summary>

		public PdfBgraByteRenderingSurface()
		{
			AllocateBitmap(0, 0, 0, 0);
		}

		internal PdfBgraByteRenderingSurface(int x, int y, int width, int height)
		{
			AllocateBitmap(x, y, width, height);
		}

		#endregion

		#region public
		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			// The surface is sized from width and height only, while x and y just move Bounds, so
			// pixel (0,0) of the array sits at Bounds (x,y).
			hasAlphaChannel = true;
			PixelWidth = width;
			PixelHeight = height;
			bitmap = new byte[width * height * 4];
			channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.BgraByte;
			Bounds = new BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// The new surface starts at 0 by 0, then takes this array, so both surfaces write the
			// same pixels while its own PixelWidth, PixelHeight and Bounds stay zero.
			return new PdfBgraByteRenderingSurface(0, 0) { bitmap = bitmap };
		}


		/// <summary>
		/// Sets specified in specified native format color to all pixels, which have positive alpha value.
		/// </summary>
		/// <param name="argb">Color in 32-bit integer.</param>
		public override void SetColorForOpaquePixelsInNativeFormat(int argb)
		{
			// The bytes are taken low to high, blue then green then red, to match the stored
			// order, and alpha is left as it was.
			byte[] cbuff = new byte[3] { (byte)(argb & 255), (byte)((argb >> 8) & 255), (byte)((argb >> 16) & 255) };

			for (int i = 0; i < (PixelWidth * PixelHeight * 4); i += 4)
			{
				if (bitmap[i + 3] != 0)
				{
					Buffer.BlockCopy(cbuff, 0, bitmap, i, 3);
				}
			}
		}

		/// <summary>
		/// Converts underlying pixels data from BGRA to ARGB.
		/// </summary>
		public override void ConvertFromBgra()
		{
			// Only when flattening is on are the pixels changed; channels are blended in place but
			// not swapped, so the stored order stays B, G, R, A.
			if (FlattenOntoWhite)
			{
				byte rValue;
				byte gValue;
				byte bValue;

				byte alpha;

				int falpha;

				for (int i = 0; i < bitmap.Length; i += 4)
				{
					alpha = bitmap[i + 3];

					if (alpha < 255)
					{
						if (alpha == 0)
						{
							bitmap[i] = bitmap[i + 1] = bitmap[i + 2] = bitmap[i + 3] = 255;
						}
						else
						{
							rValue = bitmap[i];
							gValue = bitmap[i + 1];
							bValue = bitmap[i + 2];

							// Each channel becomes (alpha * c + (256 - alpha) * 255) >> 8; for
							// alpha 128, c = 0 gives 32640 >> 8 = 127 and c = 255 gives 65280 >> 8
							// = 255.
							falpha = (256 - alpha) * 255;

							rValue = (byte)((alpha * rValue + falpha) >> 8);
							gValue = (byte)((alpha * gValue + falpha) >> 8);
							bValue = (byte)((alpha * bValue + falpha) >> 8);

							bitmap[i] = rValue;
							bitmap[i + 1] = gValue;
							bitmap[i + 2] = bValue;
							bitmap[i + 3] = 255;
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// After this call the bytes are in R, G, B, A order on every path, and each call swaps
		/// bytes 0 and 2 again, so a second call reverses the order change.
		/// </summary>
		internal override void PrepareOutputPixels()
		{
			if (FlattenOntoWhite)
			{
				byte rValue;
				byte gValue;
				byte bValue;
				byte alpha;

				int falpha;

				for (int i = 0; i < bitmap.Length; i += 4)
				{
					alpha = bitmap[i + 3];

					if (alpha < 255)
					{
						// Fully transparent pixels become opaque white; all four bytes are equal,
						// so no swap is needed here.
						if (alpha == 0)
						{
							bitmap[i] = bitmap[i + 1] = bitmap[i + 2] = bitmap[i + 3] = 255;
						}
						else
						{
							rValue = bitmap[i];
							gValue = bitmap[i + 1];
							bValue = bitmap[i + 2];

							falpha = (256 - alpha) * 255;

							rValue = (byte)((alpha * rValue + falpha) >> 8);
							gValue = (byte)((alpha * gValue + falpha) >> 8);
							bValue = (byte)((alpha * bValue + falpha) >> 8);

							// Writing the results back to the opposite slots both blends and swaps
							// bytes 0 and 2 in one step.
							bitmap[i] = bValue;
							bitmap[i + 1] = gValue;
							bitmap[i + 2] = rValue;
							bitmap[i + 3] = 255;
						}
					}
					else
					{
						bValue = bitmap[i];

						bitmap[i] = bitmap[i + 2];
						bitmap[i + 2] = bValue;
					}
				}
			}
			else
			{
				byte value; for (int i = 0; i < bitmap.Length; i += 4)
				{
					value = bitmap[i];

					bitmap[i] = bitmap[i + 2];
					bitmap[i + 2] = value;
				}
			}
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="copyData"></param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			PdfBgraByteRenderingSurface renderingSurface = new PdfBgraByteRenderingSurface(x, y, width, height);

			if (copyData)
			{
				for (int i = 0; i < height; i++)
				{
					// Rows are taken relative to this surface's Bounds origin; with Bounds at
					// (10,20), PixelWidth 100 and a request at (15,25), row i starts at byte ((5 +
					// i) * 100 + 5) * 4. A region outside this surface makes Array.Copy throw.
					Array.Copy(bitmap, ((y - Bounds.Y1 + i) * PixelWidth + (x - Bounds.X1)) * 4, renderingSurface.bitmap, i * width * 4, width * 4);
				}
			}

			return renderingSurface;
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="r"></param>
		/// <param name="g"></param>
		/// <param name="b"></param>
		/// <param name="a"></param>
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

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="color"></param>
		/// <param name="colorOffset"></param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			// The R, G, B, A result puts stored byte 2 first and byte 0 third.
			int start = 4 * (y * PixelWidth + x);

			color[colorOffset] = bitmap[start + 2];
			color[colorOffset + 1] = bitmap[start + 1];
			color[colorOffset + 2] = bitmap[start];
			color[colorOffset + 3] = bitmap[start + 3];

			return channelCount;
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="color"></param>
		/// <param name="colorOffset"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetPixel(int x, int y, byte[] color, int colorOffset)
		{
			int start = 4 * (y * PixelWidth + x);

			bitmap[start] = color[colorOffset + 2];
			bitmap[start + 1] = color[colorOffset + 1];
			bitmap[start + 2] = color[colorOffset];
			bitmap[start + 3] = color[colorOffset + 3];
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="span"></param>
		/// <param name="spanOffset"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			int start = 4 * (y * PixelWidth + x);

			for (int i = 0; i < width; i++)
			{
				span[spanOffset] = bitmap[start + 2];
				span[spanOffset + 1] = bitmap[start + 1];
				span[spanOffset + 2] = bitmap[start];
				span[spanOffset + 3] = bitmap[start + 3];

				spanOffset += 4;
				start += 4;
			}
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="span"></param>
		/// <param name="spanOffset"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			// The loop decrements width on each pass, so at most width pixels are written,
			// starting at (x, y) and moving right along the row.
			int start = 4 * (y * PixelWidth + x);

			while (width-- > 0)
			{
				bitmap[start] = span[spanOffset + 2];
				bitmap[start + 1] = span[spanOffset + 1];
				bitmap[start + 2] = span[spanOffset];
				bitmap[start + 3] = span[spanOffset + 3];

				spanOffset += 4;
				start += 4;
			}
		}

		internal override void WriteRawPixels(Stream stream)
		{
			int number = 0;

			// One row buffer is reused for every row; each row is written in R, G, B, A order, and
			// the array itself is left unchanged.
			byte[] bgra = new byte[PixelWidth * 4];

			for (int i = 0; i < PixelHeight; i++)
			{
				number = i * PixelWidth * 4;

				for (int j = 0; j < PixelWidth; j++)
				{
					bgra[j * 4] = bitmap[number + 2];
					bgra[j * 4 + 1] = bitmap[number + 1];
					bgra[j * 4 + 2] = bitmap[number];
					bgra[j * 4 + 3] = bitmap[number + 3];

					number += 4;
				}

				stream.Write(bgra, 0, bgra.Length);
			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IMaskRenderingSurface ConvertToSoftMask(bool luminosity)
        {
            PdfGray8RenderingSurface surface = new PdfGray8RenderingSurface(X, Y, Width, Height);

            if (luminosity)
            {
                for (int i = 0; i < surface.Bitmap.Length; i++)
                {
                    // Luminosity is the plain mean of the three colour bytes, with no weights; 30,
                    // 60 and 90 give 60.
                    surface.Bitmap[i] = (byte)((bitmap[i * 4] + bitmap[i * 4 + 1] + bitmap[i * 4 + 2]) / 3);
                }
            }
            else
            {
                for (int i = 0; i < surface.Bitmap.Length; i++)
                {
                    // Pixel i of the mask is read from pixel i of this surface, so both are read
                    // as the same size.
                    surface.Bitmap[i] = bitmap[i * 4 + 3];
                }
            }

            return surface;
        }

		internal override bool CanHold(int width, int height)
		{
			// Compares the byte count needed with the current array length; 10 by 10 pixels needs
			// 400 bytes.
			return width * height * 4 <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			// Only the array is replaced; PixelWidth, PixelHeight and Bounds keep their old
			// values, and data that is not a byte array makes the cast throw.
			bitmap = (byte[])data;
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            // Rows are Bounds.Width * 4 bytes long, and only this one row is copied into the
            // buffer at offset.
            int lineWidth = Bounds.Width * 4;

            Buffer.BlockCopy(Bitmap, y * lineWidth, buffer, offset, lineWidth);

            byte red;
            // Bytes 0 and 2 of each pixel are swapped in the copy only, so the caller gets R, G,
            // B, A while the surface keeps B, G, R, A.
            for (int x = offset; x < lineWidth + offset; x += 4)
            {
                red = buffer[x + 2];

                buffer[x + 2] = buffer[x];
                buffer[x] = red;
            }
        }
    }
}
