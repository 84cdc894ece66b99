using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Gif;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Allows manipulates with the raster images in GIF format.
	/// </summary>
	public class PdfGifImage:PdfImage
	{
		private int _numberOfFrames;
		private int _frameIndex; // index of the possibly decoded frame
		private GifDecoder decoder;

		/// <summary>
		/// Initializes a new instance of the PdfGifImage class with the specified file name and default frame index.
		/// </summary>
		/// <param name="fileName">File name of a raster image in GIF format.</param>
		public PdfGifImage(string fileName) : this(fileName, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfGifImage class with the specified file name and frame index.
		/// </summary>
		/// <param name="fileName">File name of a raster image in GIF format.</param>
		/// <param name="frameIndex">Index of a decoded frame.</param>
		public PdfGifImage(string fileName, int frameIndex)
		{
			/* Create Stream and read file */
			using(Stream inStream= new System.IO.FileStream(fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.Read))
			{
				LoadImage(inStream,frameIndex);
			}
		}

		/// <summary>
		/// Initializes a new instance of the PdfGifImage class with the specified stream and default frame index.
		/// </summary>
		/// <param name="stream">Stream that contains raster image in GIF format.</param>
		public PdfGifImage(Stream stream):this(stream,0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfGifImage class with the specified stream and frame index.
		/// </summary>
		/// <param name="stream">Stream that contains raster image in GIF format.</param>
		/// <param name="frameIndex">Index of a decoded frame.</param>
		public PdfGifImage(Stream stream,int frameIndex)
		{
			LoadImage (stream,frameIndex);
		}

		internal void LoadImage(Stream stream,int frameIndex)
		{
			decoder = new GifDecoder();
			decoder.Decode(stream); // decode a raster image

			_numberOfFrames=decoder.Frames.Count; // get the number of frames
			// -1 guarantees the first ActiveFrame assignment differs and so always decodes a
			// frame, even for index 0.
			_frameIndex =-1;

			ActiveFrame= frameIndex; /* Set active frame */
		}
		
		/// <summary>
		/// Gets the number of frames that are contained in the raster image in GIF format.
		/// </summary>
		public int FrameCount { get { return _numberOfFrames; } }

		/// <summary>
		/// Gets or sets an index of a decoded frame.
		/// </summary>
		public int ActiveFrame 
		{ 
			get 
			{ 
				return _frameIndex; 
			} 
			set 
			{ 
				if (value!=_frameIndex)
				{
					_frameIndex=value; 

					// Out-of-range indexes are clamped rather than rejected: with 3 frames, 7
					// becomes 2 and -4 becomes 0.
					if (_frameIndex > decoder.Frames.Count - 1)
						_frameIndex = decoder.Frames.Count - 1;

					if (_frameIndex<0)
						_frameIndex=0;

					GifFrame frame = decoder.Frames[_frameIndex];

					int imageWidth=frame.Width;
					int imageHeight=frame.Height ;

					// A zero width or height in the chosen frame throws, so the image stream is
					// never replaced by an empty frame.
					if (imageWidth*imageHeight==0)
						throw new GifDecodeException("Invalid GIF image, width or height is zero.");

					// Switching frames swaps the whole image stream, so settings made on the
					// previous frame's dictionary are not carried over.
					ImageStream = frame.ConvertToCosImage (false);
					colorSpace=PdfColorSpace.CreateFromCosColorSpace(ImageStream[PdfNames.ColorSpace]);
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of a raster image in GIF format.
		/// </summary>
		public override int Width
		{
			get 	
			{ 
				return ImageStream.GetInt("/Width", 0);
			}
			set
			{
				if (value<=0)
					throw new ArgumentOutOfRangeException("Width","Width cannot be less than or equal to zero.");

				ImageStream[PdfNames.Width] = new PdfCosNumber(value);
			}
		}
	
		/// <summary>
		/// Gets or sets the height of a raster image in GIF format.
		/// </summary>
		public override int Height
		{
			get 	
			{ 
				return ImageStream.GetInt("/Height", 0);
			}
			set
			{
				if (value<=0)
					throw new ArgumentOutOfRangeException("Height","Height cannot be less than or equal to zero.");

				ImageStream[PdfNames.Height] = new PdfCosNumber(value);
			}
		}


		internal static bool IsGif(Stream stream)
		{
			/* Check for the Gif signature */
			long position=stream.Position;

			/* Check stream */
			bool flag=GifDecoder.IsGifImage(stream);

			/* Set back tream position */
			stream.Position=position;

			return flag;
		}
	}
}
