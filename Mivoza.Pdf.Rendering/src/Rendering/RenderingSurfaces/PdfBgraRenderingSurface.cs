using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Provides a surface for rendering instructions using one of the following types: byte or int.
	/// This rendering surface uses BGRA (Blue, Green, Red, Alpha) pixel format.
	/// </summary>
	public class PdfBgraRenderingSurface<T> : PdfRenderingSurface where T : struct
	{
		/// <summary>
		/// Holds the same array object as the wrapped surface's Bitmap, typed as object so one
		/// field serves both byte[] and int[].
		/// </summary>
		private object _bitmap;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBgraRenderingSurface{T}"/> class.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public PdfBgraRenderingSurface(int width, int height) : this(0, 0, width, height)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBgraRenderingSurface{T}"/> class.
		/// </summary>
		public PdfBgraRenderingSurface() : this(0, 0, 0, 0)
		{}

		/// <summary>
		/// The first two arguments are the origin and the last two the size. The public
		/// constructors put the surface at 0, 0.
		/// </summary>
		internal PdfBgraRenderingSurface(int width, int height, int arraySize, int partSize)
			: this(null, width, height, arraySize, partSize)
		{}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal PdfBgraRenderingSurface(T[] array, int width, int height, int arraySize, int partSize)
		{
			// Work is delegated to a byte or int surface chosen by T. Any other T throws, so later
			// typeof(T) checks only have to tell byte from int.
			hasAlphaChannel = true;
			if (typeof(T) == typeof(byte))
			{
				baseSurface = new PdfBgraByteRenderingSurface(width, height, arraySize, partSize);
				_bitmap = ((PdfBgraByteRenderingSurface)baseSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				// For T = byte the array argument is ignored. For T = int it is passed through
				// unchanged, even when null.
				var intArray = (array as int[]);
				baseSurface = new PdfBgraIntRenderingSurface(intArray, width, height, arraySize, partSize);
				_bitmap = ((PdfBgraIntRenderingSurface)baseSurface).Bitmap;
			}
			else
			{
				throw new ArgumentOutOfRangeException("Surface type can be only byte or int");
			}
			type = baseSurface.Type;
			channelCount = baseSurface.ChannelCount;
			PixelWidth = arraySize;
			PixelHeight = partSize;
		}

		/// <summary>
		/// Gets the pixel data array, represented as an array of structures of type byte or int, depending on the type used in this surface.
		/// </summary>
		/// <value>The bitmap as an array of structures of type byte or int.</value>
		public T[] Bitmap
		{
			get { return (_bitmap as T[]); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [rebuild text file].
		/// </summary>
		/// <value><c>true</c> if [rebuild text file]; otherwise, <c>false</c>.</value>
		internal override bool FlattenOntoWhite
		{
			get { return baseSurface.FlattenOntoWhite; }
			set { baseSurface.FlattenOntoWhite = value; }
		}

		/// <summary>
		/// The wrapped surface may replace its array, so _bitmap has to be re-read afterwards to
		/// keep Bitmap current.
		/// </summary>
		internal override void AllocateBitmap(int width, int height, int arraySize, int partSize)
		{
			PixelWidth = arraySize;
			PixelHeight = partSize;
			baseSurface.AllocateBitmap(width, height, arraySize, partSize);
			if (typeof(T) == typeof(byte))
			{
				_bitmap = ((PdfBgraByteRenderingSurface)baseSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				_bitmap = ((PdfBgraIntRenderingSurface)baseSurface).Bitmap;
			}
		}

		internal override SurfaceStream GetSurfaceStream()
		{
			return baseSurface.GetSurfaceStream();
		}

		internal override bool CanHold(int width, int height)
		{
			return baseSurface.CanHold(width, height);
		}

		internal override void WriteStrips(Stream imageStream, int[] decodeArray, int[] smaskDecodeArray)
		{
			// This local actually holds the row width in pixels, and each output row is width*4
			// bytes. The bitmap is copied row by row into a scratch buffer and is never changed.
			int height = Bounds.Width;
			int bitmapHeight = Bounds.Height;
			int buffSize = height*4;
			byte tempByte;
			var buffer = new byte[buffSize];

			if (typeof (T) == typeof (byte))
			{
				var bytesArray = (Bitmap as byte[]);
				for (int i = 0; i < bitmapHeight; i++)
				{
					// In the byte layout only the first and third bytes of each pixel swap places.
					// This is the reverse of the ARGB surface, where the int layout does the swap.
					Buffer.BlockCopy(bytesArray, i*buffSize, buffer, 0, buffSize);
					for (int j = 0; j < buffer.Length; j += 4)
					{
						tempByte = buffer[j + 2];
						buffer[j + 2] = buffer[j];
						buffer[j] = tempByte;
					}
					imageStream.Write(buffer, 0, buffSize);
				}
			}
			else
			{
				var bytesArray = (Bitmap as int[]);
				for (int i = 0; i < bitmapHeight; i++)
				{
					// In the int layout each pixel's four bytes rotate left by one, so [0,1,2,3]
					// becomes [1,2,3,0]. The offset is in bytes because BlockCopy counts bytes.
					Buffer.BlockCopy(bytesArray, i*buffSize, buffer, 0, buffSize);
					for (int j = 0; j < buffer.Length; j += 4)
					{
						tempByte = buffer[j];
						buffer[j] = buffer[j + 1];
						buffer[j + 1] = buffer[j + 2];
						buffer[j + 2] = buffer[j + 3];
						buffer[j + 3] = tempByte;
					}
					imageStream.Write(buffer, 0, buffSize);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// Writes exactly Bounds.Width*4 bytes from offset, and count is ignored. Row y begins
			// at byte y*lineSize in either array type.
			int lineSize = Bounds.Width*4;
			byte tempByte;

			if (typeof (T) == typeof (byte))
			{
				Buffer.BlockCopy(Bitmap as byte[], y*lineSize, buffer, offset, lineSize);
				for (int i = offset; i < lineSize + offset; i += 4)
				{
					tempByte = buffer[i + 2];
					buffer[i + 2] = buffer[i];
					buffer[i] = tempByte;
				}
			}
			else
			{
				Buffer.BlockCopy(Bitmap as int[], y*lineSize, buffer, offset, lineSize);
				for (int i = offset; i < lineSize + offset; i += 4)
				{
					tempByte = buffer[i];
					buffer[i] = buffer[i + 1];
					buffer[i + 1] = buffer[i + 2];
					buffer[i + 2] = buffer[i + 3];
					buffer[i + 3] = tempByte;
				}
			}
		}
	}
}
