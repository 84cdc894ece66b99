/*
 * A strip surface holding three bytes per pixel (red, green, blue, no alpha) in one byte array per
 * row. Its TIFF writers emit each row as its own strip, raw or Deflate/LZW compressed, and record
 * each strip's start position and byte size in the caller's arrays. CreateCompatibleSurface
 * returns a four-byte RGBA surface with opaque alpha rather than another RGB one.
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
	/// Represents the rendering surface that stores pixel data as separate red, green and blue channels which are accessible by rows.
	/// </summary>
	public class PdfRgbStripRenderingSurface : PdfStripRenderingSurface<byte>
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRgbStripRenderingSurface" /> class.
		/// </summary>
		/// <param name="width">The width of the surface.</param>
		/// <param name="height">The height of the surface.</param>
		public PdfRgbStripRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRgbStripRenderingSurface" /> class.
		/// </summary>
		public PdfRgbStripRenderingSurface()
			: this(0, 0, 0, 0)
		{
		}

		internal PdfRgbStripRenderingSurface(int x, int y, int width, int height)
			: this(null, x, y, width, height)
		{
		}

		/// <summary>
		/// pixelSize has to be set before AllocateBitmap, because the base allocates width *
		/// pixelSize bytes per row. A passed-in value is used as the bitmap as it is.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal PdfRgbStripRenderingSurface(byte[][] value, int x, int y, int width, int height)
			: base(value, x, y, width, height)
		{
			type = PdfRenderingSurfaceType.RgbByte;
			pixelSize = 3;

			if (value == null)
			{
				AllocateBitmap(x, y, width, height);
			}

			hasAlphaChannel = false;
			channelCount = 3;
			surfaceStream = new RgbStripSurfaceStream(this);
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
			// The alpha argument is dropped, since the surface stores no alpha.
			var bitmap = Bitmap;
			foreach (var row in bitmap)
			{
				for (var i = 0; i < row.Length; i += pixelSize)
				{
					row[i] = r;
					row[i + 1] = g;
					row[i + 2] = b;
				}
			}
		}

		internal override void FinishRendering() { }

		internal override bool CanHold(int dataWidth, int dataHeight)
		{
			var bitmap = Bitmap;
			// Only the row count and the first row's length are checked. For example, data 10
			// pixels wide needs rows of at least 30 bytes.
			return !(bitmap.Length < dataHeight || bitmap[0].Length < (dataWidth * pixelSize));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			var surface = new PdfRgbaStripRenderingSurface<byte>(x, y, width, height);
			if (copyData)
			{
				int index = 0;
				int oldindex = 0;
				var data = Bitmap;
				var newData = surface.Bitmap;
				for (var i = 0; i < height; i++)
				{
					for (var j = 0; j < width; j++)
					{
						// x and y index this bitmap directly: x = 2 starts reading at byte 6 of
						// source row i + y and writes to byte 0 of the new row.
						oldindex = 3 * (j + x);
						index = 4 * j;
						newData[i][index + 0] = data[i + y][oldindex + 0];
						newData[i][index + 1] = data[i + y][oldindex + 1];
						newData[i][index + 2] = data[i + y][oldindex + 2];
						newData[i][index + 3] = 255;
					}
				}
			}
			return surface;
		}

		internal override void WriteStrips(Stream stream, int[] encodedBitmapSizes, int[] bitmapSizes)
		{
			int width = Bounds.Width * 3;
			int height = Bounds.Height;
			var bitmap = Bitmap;

			for (int i = 0; i < height; i++)
			{
				// One row per strip, matching GetRowsPerStrip, so both arrays need at least
				// Bounds.Height entries.
				encodedBitmapSizes[i] = (int)stream.Position;
				stream.Write(bitmap[i], 0, width);
				bitmapSizes[i] = width;
			}
		}

		internal override void WriteCompressedStrips(Stream stream, TiffCompression compression, int[] encodedBitmapSizes, int[] bitmapSizes)
		{
			int height = Bounds.Height;
			var bitmap = Bitmap;

			if (compression == TiffCompression.Deflate)
			{
				for (int i = 0; i < height; i++)
				{
					encodedBitmapSizes[i] = (int)stream.Position;
					var size = Filter.FlateEncode(new MemoryStream(bitmap[i]), stream);
					// Sets the stream to just past the encoded row, using the size FlateEncode
					// returns, so that the next strip starts there.
					stream.Position = encodedBitmapSizes[i] + size;
					bitmapSizes[i] = (int)size;
				}
			}
			else
			{
				// Any compression other than Deflate is encoded with LZW, and its size is measured
				// from the change in stream position.
				for (int i = 0; i < height; i++)
				{
					encodedBitmapSizes[i] = (int)stream.Position;
					var ms = new MemoryStream(bitmap[i]);
					var filter = new LzwFilter(new Mivoza.Pdf.Core.Cos.PdfCosDictionary());
					filter.Encode(ms, stream);
					bitmapSizes[i] = (int)(stream.Position - encodedBitmapSizes[i]);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// Copies one full row of Bounds.Width * 3 bytes regardless of count.
			Buffer.BlockCopy(Bitmap[y], 0, buffer, offset, Bounds.Width * pixelSize);
		}
	}
}
