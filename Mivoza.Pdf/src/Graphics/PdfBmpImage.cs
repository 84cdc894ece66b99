using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Allows manipulating with the raster images in BMP format.
	/// </summary>
	public class PdfBmpImage : PdfImage
	{
		/// <summary>
		/// Initializes a new instance of the PdfBmpImage class.
		/// </summary>
		/// <param name="stream">Stream that contains bitmap image.</param>
		public  PdfBmpImage(Stream stream)
		{
			LoadImage(stream);
		}

		/// <summary>
		/// Initializes a new instance of the PdfBmpImage class.
		/// </summary>
		/// <param name="fileName">File name of a bitmap image to load.</param>
		public PdfBmpImage(string fileName)
		{			
			/* Create Stream and read file */
			using(Stream inStream=File.OpenRead(fileName))
			{
				LoadImage(inStream);
			}
		}

		internal void LoadImage(Stream stream)
		{
			BmpDecoder decoder = new BmpDecoder();

			decoder.Decode(stream);

			ImageStream=decoder.CreateImageStream();

			// The field is set directly because the decoder already wrote the ColorSpace entry
			// into the stream.
			colorSpace=PdfColorSpace.CreateFromCosColorSpace(ImageStream[PdfNames.ColorSpace]);
		}

		/// <summary>
		/// Gets or sets a bitmap image width.
		/// </summary>
		public override int Width
		{
			get 	
			{ 
				return ImageStream.GetInt("/Width", 0);
			}
			set
			{
				// Dimensions must be positive; the base getter returns 0 when the entry is absent.
				if (value<=0)
					throw new ArgumentOutOfRangeException("Width","Width cannot be less than or equal to zero.");

				ImageStream[PdfNames.Width] = new PdfCosNumber(value);
			}
		}
	
		/// <summary>
		/// Gets or sets a bitmap image height.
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

		internal static bool IsBmp(Stream stream)
		{
			/* Read firs to bytes and check they are ("B","M") */
			Byte[] CheckBytes = new Byte[2];

			// A stream with fewer than two bytes leaves zeros in the buffer, so the check fails,
			// but the seek still moves back two bytes regardless of how many were read.
			int readlen = stream.Read(CheckBytes,0,2);

			stream.Seek(-2,SeekOrigin.Current);

			return CheckBytes[0]==0x42 && CheckBytes[1]==0x4D;
		}
	}
}
