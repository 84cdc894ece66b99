using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Allows manipulates with the raster images in JPEG 2000 format.
	/// </summary>
	public class PdfJpeg2000Image:PdfImage
	{
		/// <summary>
		/// Initializes a new instance of the PdfJpeg2000Image class with specified file name.
		/// </summary>
		/// <param name="fileName">File name of a raster image in JPEG 2000 format.</param>
		public PdfJpeg2000Image(string fileName)
		{			
			using(Stream inStream= new FileStream(fileName,FileMode.Open,FileAccess.Read,FileShare.Read))
			{
				LoadImage(inStream);
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the PdfJpeg2000Image class with specified stream.
		/// </summary>
		/// <param name="stream">Stream that contains raster image in JPEG 2000 format.</param>
		public PdfJpeg2000Image(Stream stream)
		{			
			LoadImage(stream);
		}

		private void LoadImage(Stream stream)
		{
			// The whole input is copied into memory in 64 KB chunks, reading until Read returns 0.
			Byte[] data = new Byte[65536];

			ImageStream.InternalStream = new PdfBlockStream();

			while (true)
			{
				int readedLength=stream.Read(data, 0, data.Length);

				if (readedLength<=0)
					break;

				ImageStream.InternalStream.Write(data, 0, readedLength);
			}
			
			ImageStream.InternalStream.Position =0;

			Jpeg2000Reader jpeg2000Info= new Jpeg2000Reader();
			Int32 width=0;
			Int32 height=0;
			int components = 3;

			// Header parsing failures propagate to the caller, so no image with an unknown size is written.
			try
			{
				jpeg2000Info.ReadInfo(ImageStream.InternalStream, out width, out height, out components);
			}
			catch
			{ throw; }


			ImageStream.InternalStream.Position =0;
			ImageStream[PdfNames.Filter]=PdfNames.JPXDecode;
			ImageStream[PdfNames.Width]=new PdfCosNumber(width);
			ImageStream[PdfNames.Height]=new PdfCosNumber(height);
			ImageStream[PdfNames.BitsPerComponent]=new PdfCosNumber(8);

			// Two components get no ColorSpace entry; any other count is also left without one.
			switch(components)
			{
				case 1:ImageStream[PdfNames.ColorSpace]=PdfNames.DeviceGray;break;
				case 3:ImageStream[PdfNames.ColorSpace]=PdfNames.DeviceRGB;break;
				case 4:ImageStream[PdfNames.ColorSpace]=PdfNames.DeviceCMYK;break;
				case 2:break;
			}
		}

		/// <summary>
		/// Gets or sets the width of a raster image in JPEG 2000 format.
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
		/// Gets or sets the height of a raster image in JPEG 2000 format.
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

		internal static bool IsJpeg2000(Stream stream)
		{
			bool isJpeg2000 = false;

			/* Read 8 bytes from begining of a stream and check if it is a jp2 signature */
			if (stream.Length>8)
			{
				Byte[] CheckBytes=new Byte[8];

				stream.Read(CheckBytes, 0, 8);

				stream.Seek(-8, SeekOrigin.Current);

				isJpeg2000 = CheckBytes[4]==0x6A && CheckBytes[5]==0x50 && (CheckBytes[6]==0x32 || CheckBytes[6]==0x20) && CheckBytes[7]==0x20;
			}

			return isJpeg2000;
		}
	}
}
