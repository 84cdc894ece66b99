using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// INTERNAL USE ONLY.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class NChannelRenderingSurface : PdfByteRenderingSurface
	{
        /// <summary>
        /// INTERNAL USE ONLY.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public NChannelRenderingSurface(int width, int height, int channelCount)
            : this(0, 0, width, height, channelCount)
		{
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="channelCount"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public NChannelRenderingSurface(int x, int y, int width, int height, int channelCount)
		{
			this.PixelWidth = width;
			this.PixelHeight = height;
			
			this.bitmap = new byte[width * height * channelCount];

			this.channelCount = channelCount;

			// A count of 5 means CMYK plus one extra channel, and 2 means gray plus one; other
			// counts leave colorSpace unset.
			if (channelCount == 5)
			{
				this.colorSpace = new PdfCmykColorSpace();
			}

			if (channelCount == 2)
			{
				this.colorSpace = new PdfGrayColorSpace();
			}

			this.Bounds = new BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			// The clone shares the bitmap array but records zero size and a channel count of 1.
			return new NChannelRenderingSurface(0, 0, 1) { bitmap = bitmap };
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
			NChannelRenderingSurface renderingSurface = new NChannelRenderingSurface(x, y, width, height, this.channelCount);

			if (copyData)
			{
				for (int i = 0; i < height; i++)
				{
					// Copies whole rows of width * channelCount bytes, assuming the rectangle lies
					// inside Bounds.
					Array.Copy(this.bitmap, ((y - this.Bounds.Y1 + i) * this.PixelWidth + (x - this.Bounds.X1)) * this.channelCount, renderingSurface.bitmap, i * width * this.channelCount, width * this.channelCount);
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
			// Every channel byte, alpha included, is set to the average of r, g and b; a is
			// ignored.
			byte gray = (byte)((r + g + b) / 3);

			for (int i = 0; i < bitmap.Length; i++)
			{
				bitmap[i] = gray;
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
			// Channels are copied in storage order with no reordering.
			int start = (y * PixelWidth + x) * channelCount;
			Array.Copy(bitmap, start, color, colorOffset, this.channelCount);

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
			int start = (y * PixelWidth + x) * channelCount;
			Array.Copy(color, colorOffset, bitmap, start, channelCount);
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
			int start = (y * PixelWidth + x) * channelCount;
			Array.Copy(bitmap, start, span, spanOffset, width * channelCount);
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
			int start = (y * PixelWidth + x) * channelCount;
			Array.Copy(span, spanOffset, bitmap, start, width * channelCount);
		}

		internal override void WriteRawPixels(Stream stream)
		{
			// Writes the raw interleaved bytes exactly as stored.
			stream.Write(bitmap, 0, bitmap.Length);
		}

		internal override bool CanHold(int width, int height)
		{
			return width * height * channelCount <= bitmap.Length;
		}

		internal override void ReplaceBitmap(object data)
		{
			bitmap = (byte[])data;
		}
	}
}
