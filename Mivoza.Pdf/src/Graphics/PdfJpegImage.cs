using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Allows manipulates with the raster images in JPEG format.
	/// </summary>
	public class PdfJpegImage:PdfImage
	{
		/// <summary>
		/// Initializes a new instance of the PdfJpegImage class with specified file name.
		/// </summary>
		/// <param name="fileName">File name of a raster image in JPEG format.</param>
		public PdfJpegImage(string fileName)
		{			
			using(Stream inStream= new System.IO.FileStream(fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.Read))
			{
				LoadImage(inStream);
			}
		}

		/// <summary>
		/// Initializes a new instance of the PdfJpegImage class with specified stream.
		/// </summary>
		/// <param name="stream">Stream that contains raster image in JPEG format.</param>
		public PdfJpegImage(Stream stream)
		{
			LoadImage(stream);
		}
		
		private void LoadImage(Stream stream)
		{
			ImageStream = new PdfCosStream();

			/* Set image subtype to image */
			ImageStream[PdfNames.Subtype] = PdfNames.Image;

			/* Cast to PdfBlockStream */
			PdfBlockStream blockStream = stream as PdfBlockStream;

			// A PdfBlockStream input is used directly, not copied, so its position and later
			// changes affect this image.
			if (blockStream != null)
				ImageStream.InternalStream = blockStream;
			else
			{
				byte[] data = new byte[65536];

				ImageStream.InternalStream = new PdfBlockStream();

				while (true)
				{
					int readedLength = stream.Read(data, 0, data.Length);

					if (readedLength <= 0)
						break;

					ImageStream.InternalStream.Write(data, 0, readedLength);
				}

				/* Reset position of a written stream */
				ImageStream.InternalStream.Position = 0;
			}

			/* Set current filter to JpegDecode */
			ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

			/* Decode image to get info about it */
			JpegDecoder decoder = new JpegDecoder(ImageStream.InternalStream);

			// Parsing reads from the internal stream, which was reset to 0 above.
			if (decoder.ReadHeaders() == false)
				throw new JpegDecodeException("Invalid JPEG image");

			int decodeA = 0;
			int decodeB = 1;

			// When this flag is set and there are 4 components, each Decode pair becomes [1 0],
			// inverting every channel; otherwise pairs are [0 1].
			if (decoder.HasAdobeMarker && decoder.ComponentCount == 4)
			{
				decodeA = 1;
				decodeB = 0;
			}

			PdfCosArray decodeArray = new PdfCosArray();

			/* Build decode array */
			for (int count = 0; count < decoder.ComponentCount; count++)
			{
				decodeArray.Add(new PdfCosNumber(decodeA));
				decodeArray.Add(new PdfCosNumber(decodeB));
			}

			ImageStream[PdfNames.Decode] = decodeArray;

			// The decoder's orientation value is cast straight to the enum, so LogicalWidth and
			// LogicalHeight follow it.
			Orientation = (PdfImageOrientation)decoder.Orientation;

			// These go through the overridden setters, which throw when the decoder reports a zero
			// or negative size.
			Width = decoder.Width;
			Height = decoder.Height;

			/* Set bits per component */
			ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

			/* Set color space */
			switch (decoder.ComponentCount)
			{
				case 1: ColorSpace = new PdfGrayColorSpace();
					break;
				case 3: ColorSpace = new PdfRgbColorSpace();
					break;
				case 4: ColorSpace = new PdfCmykColorSpace();
					break;
			}
		}

		/// <summary>
		/// Gets or sets the width of a raster image in JPEG format.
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
		/// Gets or sets the height of a raster image in JPEG format.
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

        internal static bool IsJpeg(Stream stream)
        {
            // Position is restored so the stream can be re-read from where detection began.
            long openingStreamPosition = stream.Position;

            JpegDecoder jpegInfo = new JpegDecoder(stream);

            bool isJpeg = jpegInfo.ReadHeaders();

            stream.Position = openingStreamPosition;

            return isJpeg;
        }
	}
}
