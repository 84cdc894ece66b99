using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents storage in memory for pixels data with arrangement of alpha, red, green and blue components in 32-bit integer.
	/// </summary>
	public class PdfArgbIntRenderingSurface : PdfIntRenderingSurface
	{
		#region constructors

		/// <summary>
		/// Creates new instance of ARGB 32-bit a integer rendering surface.
		/// </summary>
		/// <param name="width">Rendering surface width in pixels.</param>
		/// <param name="height">Rendering surface height in pixels.</param>
		public PdfArgbIntRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Creates new instance of ARGB 32-bit a integer rendering surface.
		/// </summary>

		public PdfArgbIntRenderingSurface()
		{
			AllocateBitmap(0, 0, 0, 0);
		}

		internal PdfArgbIntRenderingSurface(int x, int y, int width, int height)
		{
			AllocateBitmap(x, y, width, height);
		}

		/// <summary>
		/// Creates new instance of ARGB 32-bit a integer rendering surface with specified pixels data.
		/// </summary>
		/// <param name="bitmap">Pixels data.</param>
		/// <param name="x">X coordinate of rendering surface bounding box.</param>
		/// <param name="y">Y coordinate of rendering surface bounding box.</param>
		/// <param name="width">Width of rendering surface bounding box.</param>
		/// <param name="height">Height of rendering surface bounding box.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public PdfArgbIntRenderingSurface(int[] bitmap, int x, int y, int width, int height)
		{
			// A null bitmap makes Initialize allocate a width by height array; otherwise the
			// given array is used as it is, and its length is not checked.
			Initialize(bitmap, x, y, width, height);
		}

		#endregion

		#region public

		internal override void AllocateBitmap(int x, int y, int width, int height)
		{
			Initialize(new int[width * height], x, y, width, height);
		}

		internal void Initialize(int[] pixels, int x, int y, int width, int height)
		{
			hasAlphaChannel = true;
			PixelWidth = width;
			PixelHeight = height;
			bitmap = pixels;

			if (pixels == null)
			{
				bitmap = new int[width * height];
			}

			channelCount = 4;
			colorSpace = new PdfRgbColorSpace();
			type = PdfRenderingSurfaceType.ArgbInt;
			Bounds = new BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			return new PdfArgbIntRenderingSurface(0, 0) { bitmap = bitmap };
		}

		/// <summary>
		/// Sets specified in specified native format color to all pixels, which have positive alpha value.
		/// </summary>
		/// <param name="argb">Color in 32-bit integer.</param>
		public override void SetColorForOpaquePixelsInNativeFormat(int argb)
		{
			for (int i = 0; i < PixelWidth * PixelHeight; i++)
			{
				// Only pixels whose alpha is above zero are recoloured; their alpha is kept and
				// the argb alpha is ignored.
				if ((bitmap[i] & 0xFF000000) != 0)
				{
					bitmap[i] = (int)((bitmap[i] & 0xFF000000) + (argb & 0xFFFFFF));
				}
			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void AdjustAlpha(byte alpha)
        {
            byte factor = 0;
            for (int i = 0; i < bitmap.Length; i++)
            {
                // Scales alpha by alpha / 256 with rounding up: alpha 255 and factor 255 gives
                // (255 + 65025) >> 8 = 255.
                factor = (byte)(bitmap[i] >> 24);
                factor = (byte)((0xFF + factor * alpha) >> 8);
                bitmap[i] = (factor << 24) + (bitmap[i] & 0xFFFFFF);
            }
        }

		/// <summary>
		/// Converts underlying pixels data from BGRA to ARGB.
		/// </summary>
		public override void ConvertFromBgra()
		{
			PrepareOutputPixels();
		}

		internal override void PrepareOutputPixels()
		{
			if (FlattenOntoWhite)
			{
				byte rValue;
				byte gValue;
				byte bValue;

				byte alpha;

				int falpha;
				for (int i = 0; i < bitmap.Length; i++)
				{
					alpha = (byte)(bitmap[i] >> 24); if (alpha < 255)
					{
						if (alpha == 0)
						{
							// Transparent pixels become opaque white, like the byte surfaces.
							bitmap[i] = unchecked((int)0xFFFFFFFF);
						}
						else
						{
							rValue = (byte)(bitmap[i] >> 16); gValue = (byte)(bitmap[i] >> 8); bValue = (byte)bitmap[i];

							// White blend: alpha 64 with red 200 gives (12800 + 48960) >> 8 = 241.
							falpha = (256 - alpha) * 255;

							rValue = (byte)((alpha * rValue + falpha) >> 8);
							gValue = (byte)((alpha * gValue + falpha) >> 8);
							bValue = (byte)((alpha * bValue + falpha) >> 8);
							// The whole sum is unchecked because 0xFF000000 does not fit a signed
							// int.
							bitmap[i] = unchecked((int)0xFF000000 + (rValue << 16) + (gValue << 8) + bValue);
						}
					}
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
			PdfArgbIntRenderingSurface renderingSurface = new PdfArgbIntRenderingSurface(x, y, width, height);

			if (copyData)
			{
				// The copy is skipped, leaving the new surface zero-filled, when this array is
				// smaller than the target.
				if (bitmap.Length >= renderingSurface.Bitmap.Length)
				{
					for (int i = 0; i < height; i++)
					{
						Array.Copy(bitmap, ((y - Bounds.Y1 + i) * PixelWidth + (x - Bounds.X1)), renderingSurface.bitmap, i * width, width);
					}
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
			// With a above 127 the shift produces a negative int; the bit pattern is still the
			// intended ARGB value.
			int color = (a << 24) + (r << 16) + (g << 8) + b;

			for (int i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = color;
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
			int i = bitmap[y * PixelWidth + x];

			// Bytes go out as R, G, B, A.
			color[colorOffset] = (byte)((i >> 16) & 0xFF);
			color[colorOffset + 1] = (byte)((i >> 8) & 0xFF);
			color[colorOffset + 2] = (byte)(i & 255);
			color[colorOffset + 3] = (byte)((i >> 24) & 0xFF);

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
			// Expects bytes R, G, B, A at colorOffset, the same order GetPixel writes.
			int value = (color[colorOffset + 3] << 24) + (color[colorOffset] << 16) + (color[colorOffset + 1] << 8) + color[colorOffset + 2];
			bitmap[y * PixelWidth + x] = value;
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
			for (int i = 0; i < width; i++)
			{
				int pixel = bitmap[y * PixelWidth + x + i];

				span[spanOffset] = (byte)((pixel >> 16) & 0xFF);
				span[spanOffset + 1] = (byte)((pixel >> 8) & 0xFF);
				span[spanOffset + 2] = (byte)(pixel & 255);
				span[spanOffset + 3] = (byte)((pixel >> 24) & 0xFF);

				spanOffset += 4;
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
			int i = 0;

			while (width-- > 0)
			{
				SetPixel(x + i, y, span, spanOffset + i * 4);
				i++;
			}
		}

		#endregion

		internal override void WriteRawPixels(Stream stream)
		{
			// Streams in batches of at most 8192 pixels, written as R, G, B, A bytes, so the
			// buffer is 32 KiB at most.
			int batchSize = Math.Min(8192, bitmap.Length);
			int length = bitmap.Length;
			int index = 0;

			int counter = 0;

			byte[] data = new byte[batchSize * 4];

			while (length > 0)
			{
				counter = 0;

				for (int i = 0; i < batchSize; i++)
				{
					data[counter * 4] = (byte)((bitmap[index] >> 16) & 0xFF);
					data[counter * 4 + 1] = (byte)((bitmap[index] >> 8) & 0xFF);
					data[counter * 4 + 2] = (byte)(bitmap[index] & 255);
					data[counter * 4 + 3] = (byte)((bitmap[index] >> 24) & 0xFF);

					index++;
					counter++;
				}

				stream.Write(data, 0, counter * 4);

				// The last batch can be short; batchSize shrinks to what remains and the loop ends
				// at zero.
				length -= batchSize;

				batchSize = Math.Min(8192, length);
			}
		}

		internal override bool CanHold(int width, int height)
		{
			return width * height <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			bitmap = (int[])data;
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IMaskRenderingSurface ConvertToSoftMask(bool luminosity)
        {
            PdfGray8RenderingSurface surface = new PdfGray8RenderingSurface(X, Y, Width, Height);

            if (luminosity)
            {
                for (int i = 0; i < surface.Bitmap.Length; i++)
                {
                    // Luminosity is a plain average of R, G and B with no weighting.
                    surface.Bitmap[i] = (byte)((((bitmap[i] >> 16) & 0xFF) + ((bitmap[i] >> 8) & 0xFF) + (bitmap[i] & 0xFF)) / 3);
                }
            }
            else
            {
                for (int i = 0; i < surface.Bitmap.Length; i++)
                {
                    // Without luminosity the mask is taken from the alpha byte.
                    surface.Bitmap[i] = (byte)((bitmap[i] >> 24) & 0xFF);
                }
            }

            return surface;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
        {
            int lineWidth = Bounds.Width * 4;

            // Buffer.BlockCopy works in bytes, so the int array is copied in its in-memory byte
            // order and y * lineWidth is a byte offset.
            Buffer.BlockCopy(Bitmap, y * lineWidth, buffer, offset, lineWidth);

            byte red;
            for (int x = offset; x < lineWidth + offset; x += 4)
            {
                // Swaps bytes 0 and 2 of each pixel.
                red = buffer[x + 2];

                buffer[x + 2] = buffer[x];
                buffer[x] = red;
            }
        }
    }
}
