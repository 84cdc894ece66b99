using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;
using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Represents a <see cref="PdfRenderingSurface" /> that stores pixel data as separate channels which are accessible by rows.
	/// </summary>
	/// <typeparam name="T">The underlying type for channels.</typeparam>
	/// <seealso cref="Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface" />
	public abstract class PdfStripRenderingSurface<T> : PdfRenderingSurface
			where T : struct
	{
		/// <summary>
		/// The number of channel values stored for each pixel.
		/// </summary>
		protected int pixelSize;

		/// <summary>
		/// The underlying bitmap rows.
		/// </summary>
		protected object bitmap;

		/// <summary>
		/// The surface data as a stream, for the surfaces that have one.
		/// </summary>
		internal SurfaceStream surfaceStream;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfStripRenderingSurface{T}" /> class.
		/// </summary>
		/// <param name="width">The width of the surface.</param>
		/// <param name="height">The height of the surface.</param>
		public PdfStripRenderingSurface(int width, int height)
			: this(0, 0, width, height)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfStripRenderingSurface{T}" /> class.
		/// </summary>
		public PdfStripRenderingSurface()
			: this(0, 0, 0, 0)
		{
		}

		internal PdfStripRenderingSurface(int x, int y, int width, int height)
			: this(null, x, y, width, height)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal PdfStripRenderingSurface(T[][] value, int x, int y, int width, int height)
		{
			PixelWidth = width;
			PixelHeight = height;
			// The colour space is always RGB for strip surfaces, whatever the channel layout.
			colorSpace = new PdfRgbColorSpace();

			// Bounds covers [x, x+width) by [y, y+height); with value null the rows are left
			// unallocated until a subclass calls CreateBuffer.
			Bounds = new BoundingBox(x, y, x + PixelWidth, y + PixelHeight);
			bitmap = value;
		}

		///<summary>Gets underlying bitmap.</summary>
		///<value>The underlying bitmap.</value>
		public T[][] Bitmap
		{
			get { return bitmap as T[][]; }
		}

		internal override void AllocateBitmap(int left, int top, int width, int height)
		{
			PixelWidth = width;
			PixelHeight = height;
			colorSpace = new PdfRgbColorSpace();
			Bounds = new BoundingBox(left, top, left + PixelWidth, top + PixelHeight);
			var rows = new T[height][];
			for (var i = 0; i < height; i++)
			{
				// Row length is width * pixelSize, so pixelSize must be set before this runs; it
				// is zero otherwise and every row would be empty.
				rows[i] = new T[width * pixelSize];
			}
			bitmap = rows;
		}

		internal override SurfaceStream GetSurfaceStream()
		{
			return surfaceStream;
		}

		internal override IMaskRenderingSurface CreateMaskSurface(int left, int top, int width, int height)
		{
			return new PdfGray8StripRenderingSurface(left, top, width, height);
		}

		internal override PdfRenderingSurface CreateArgbSurface(int left, int top, int width, int height)
		{
			return new PdfArgbStripRenderingSurface<int>(left, top, width, height);
		}

		internal override int GetRowsPerStrip()
		{
			// Every row forms its own TIFF strip, which the strip writers rely on by indexing
			// sizes per row.
			return 1;
		}

		internal override void WriteRawPixels(Stream stream)
		{
			if (typeof(T) == typeof(byte))
			{
				var bitmap = this.bitmap as byte[][];
				for (int i = 0; i < PixelHeight; i++)
				{
					stream.Write(bitmap[i], 0, bitmap[i].Length);
				}
			}
			else
			{
				var bitmap = this.bitmap as int[][];
				var temp = new byte[PixelWidth * 4];
				for (int i = 0; i < PixelHeight; i++)
				{
					Buffer.BlockCopy(bitmap[i], 0, temp, 0, temp.Length);
					stream.Write(temp, 0, temp.Length);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void AdjustAlpha(byte alpha)
		{
			if (typeof(T) == typeof(byte))
			{
				var bitmap = this.bitmap as byte[][];
				for (int i = 0; i < PixelHeight; i++)
				{
					for (int j = 0; j < PixelWidth; j++)
					{
						// Scales alpha by the given factor: (255 + a*alpha) >> 8, e.g. a=200,
						// alpha=128 gives (255 + 25600) >> 8 = 100; 255 and 255 stay 255.
						bitmap[i][4 * j + 3] = (byte)((0xFF + ((bitmap[i][4 * j + 3] * alpha))) >> 8);
					}
				}
			}
			else
			{
				var bitmap = this.bitmap as int[][];
				for (int i = 0; i < PixelHeight; i++)
				{
					for (int j = 0; j < PixelWidth; j++)
					{
						byte alphaChannel = (byte)(bitmap[i][j] >> 24);
						alphaChannel = (byte)((0xFF + ((alphaChannel * alpha))) >> 8);
						// Keeps the low 24 colour bits and replaces only the top alpha byte.
						bitmap[i][j] = (alphaChannel << 24) + (bitmap[i][j] & 0xffffff);
					}
				}
			}
		}
	}
}
