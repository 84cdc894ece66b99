using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// Provides a surface for rendering instructions using one of the following types: byte or int.
	/// This rendering surface uses ARGB (Alpha, Red, Green, Blue) pixel format.
	/// </summary>
	public class PdfArgbRenderingSurface<T> : PdfRenderingSurface where T : struct
	{
		/// <summary>
		/// Holds the same array object as the wrapped surface's Bitmap, typed as object so one
		/// field serves both byte[] and int[]. It is re-read after every AllocateBitmap so it never
		/// points at a replaced array.
		/// </summary>
		private object _bitmap;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfArgbRenderingSurface{T}"/> class.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public PdfArgbRenderingSurface(int width, int height) : this(0, 0, width, height)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfArgbRenderingSurface{T}"/> class.
		/// </summary>
		public PdfArgbRenderingSurface() : this(0, 0, 0, 0)
		{}

		/// <summary>
		/// The first two arguments are the origin and the last two the size. The public
		/// constructors pass 0, 0 as the origin, so width 640 and height 480 become (0, 0, 640,
		/// 480).
		/// </summary>
		internal PdfArgbRenderingSurface(int width, int height, int arraySize, int partSize)
			: this(null, width, height, arraySize, partSize)
		{}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal PdfArgbRenderingSurface(T[] array, int width, int height, int arraySize, int partSize)
		{
			// Work is delegated to a byte or int surface chosen by T. Any other T is rejected
			// here, so every later typeof(T) test only has to tell byte from int.
			hasAlphaChannel = true;
			if (typeof(T) == typeof(byte))
			{
				baseSurface = new PdfArgbByteRenderingSurface(width, height, arraySize, partSize);
				_bitmap = ((PdfArgbByteRenderingSurface)baseSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				// For T = int the caller's array, which may be null, is handed on as is. For T =
				// byte the array argument is not used at all.
				var intArray = (array as int[]);
				baseSurface = new PdfArgbIntRenderingSurface(intArray, width, height, arraySize, partSize);
				_bitmap = ((PdfArgbIntRenderingSurface)baseSurface).Bitmap;
			}
			else
			{
				throw new ArgumentOutOfRangeException("Surface type can be only byte or int");
			}
			type = baseSurface.Type;
			channelCount = baseSurface.ChannelCount;
			// The size is taken from the last two arguments, matching what the wrapped surface
			// receives. The first two arguments are not the size.
			PixelWidth = arraySize;
			PixelHeight = partSize;
		}

		/// <summary>
		/// Gets the pixel data array, represented as an array of structures of type byte or int, depending on the type used in this surface.
		/// </summary>
		/// <value>The bitmap as an array of structures of type byte or int.</value>
		public T[] Bitmap
		{
			// The as-cast gives null only if _bitmap's element type differs from T. The
			// constructor pairs each T with the surface of the matching element type.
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
		/// The wrapped surface may allocate a new array when resized, so _bitmap has to be
		/// refreshed after the call and not before it. Otherwise Bitmap would keep returning the
		/// old buffer.
		/// </summary>
		internal override void AllocateBitmap(int width, int height, int arraySize, int partSize)
		{
			PixelWidth = arraySize;
			PixelHeight = partSize;
			baseSurface.AllocateBitmap(width, height, arraySize, partSize);
			if (typeof(T) == typeof(byte))
			{
				_bitmap = ((PdfArgbByteRenderingSurface)baseSurface).Bitmap;
			}
			else if (typeof(T) == typeof(int))
			{
				_bitmap = ((PdfArgbIntRenderingSurface)baseSurface).Bitmap;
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

		/// <summary>
		/// Converts to soft mask.
		/// </summary>
		/// <param name="luminosity">If set to <c>true</c> converts to luminosity soft mask using RGB average, otherwise uses alpha channel as soft mask.</param>
		/// <returns>Returns soft mask representation of the specified rendering surface.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IMaskRenderingSurface ConvertToSoftMask(bool luminosity)
		{
			return baseSurface.ConvertToSoftMask(luminosity);
		}

		internal override void WriteStrips(Stream imageStream, int[] decodeArray, int[] smaskDecodeArray)
		{
			// Despite its name, this local holds the row width in pixels, and bitmapHeight holds
			// the row count. Each row is width*4 bytes, so a width of 100 gives a 400-byte row.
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
					// Each pixel's four bytes are rotated left by one, so the first byte moves to
					// the end: bytes [0,1,2,3] become [1,2,3,0]. Only the row copy changes; the
					// bitmap itself is not touched.
					Buffer.BlockCopy(bytesArray, i*buffSize, buffer, 0, buffSize);
					for (int j = 0; j < buffSize; j += 4)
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
			else
			{
				var bytesArray = (Bitmap as int[]);
				for (int i = 0; i < bitmapHeight; i++)
				{
					// Buffer.BlockCopy counts offsets in bytes even for an int[], so i*buffSize is
					// a byte offset. Swapping the first and third byte of each 4-byte pixel gives
					// the output order.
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
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count)
		{
			// The buffer must have lineSize bytes free from offset. The count argument is not
			// used; exactly Bounds.Width*4 bytes are always written.
			int lineSize = Bounds.Width*4;
			byte tempByte;

			if (typeof (T) == typeof (byte))
			{
				Buffer.BlockCopy(Bitmap as byte[], y*lineSize, buffer, offset, lineSize);
				for (int i = offset; i < lineSize + offset; i += 4)
				{
					tempByte = buffer[i];
					buffer[i] = buffer[i + 1];
					buffer[i + 1] = buffer[i + 2];
					buffer[i + 2] = buffer[i + 3];
					buffer[i + 3] = tempByte;
				}
			}
			else
			{
				// The byte offset y*lineSize works for the int[] as well, because BlockCopy
				// ignores the element size.
				Buffer.BlockCopy(Bitmap as int[], y*lineSize, buffer, offset, lineSize);
				for (int i = offset; i < lineSize + offset; i += 4)
				{
					tempByte = buffer[i + 2];
					buffer[i + 2] = buffer[i];
					buffer[i] = tempByte;
				}
			}
		}
	}
}
