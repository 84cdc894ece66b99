using System;
using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Allows manipulates with the raster images in JPEG format as a stream of unknow length
	/// </summary>
	public class PdfXLJpegImage:PdfImage
	{
		/// <summary>
		/// Initializes a new instance of the PdfXLJpegImage class with specified stream.
		/// </summary>
		/// <param name="stream">Stream that contains raster image in JPEG format.</param>
		public PdfXLJpegImage(Stream stream): this(stream, false)
		{			
		}

		/// <summary>
		/// Initializes a new instance of the PdfXLJpegImage class with specified stream.
		/// </summary>
		/// <param name="stream">Stream that contains raster image in JPEG format.</param>
		/// <param name="disposeStream" >Determines whether the stream should be disposed when the image is disposed.</param>
		public PdfXLJpegImage(Stream stream, bool disposeStream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			LoadImage(stream, disposeStream);
		}

		private void LoadImage(Stream stream, bool disposeStream)
		{
			// Remembered so the stream can be rewound after header parsing; the image data is
			// streamed later from this position.
			long openingStreamPosition = stream.Position;

			/* Create cos stream */
			CallbackDataStream xlJpegStream = new CallbackDataStream(stream, disposeStream);

			/* Use a hook function to update metadata */
			xlJpegStream.DataWriter += OnStreamUpdated;
			
			/* Set created cos stream to image stream */
			ImageStream = xlJpegStream;

			ImageStream[PdfNames.Subtype] = PdfNames.Image;

			/* Set current filter to JpegDecode */
			ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

			/* Decode image to get info about it */
			JpegDecoder decoder = new JpegDecoder(stream);

			// Unlike PdfJpegImage the parse result is ignored, so a non-JPEG stream is not
			// rejected here; the size setters still throw if the decoder gives no positive size.
			decoder.ReadHeaders();

			stream.Position = openingStreamPosition;

			int decodeA=0;
			int decodeB=1;

			if(decoder.HasAdobeMarker==true)
			{
				if(decoder.ComponentCount==4)
				{
					decodeA = 1;
					decodeB = 0;
				}
			}

			PdfCosArray decodeArray = new PdfCosArray();

			/* Build decode array */
			for (int count = 0; count < decoder.ComponentCount; count++)
			{
				decodeArray.Add(new PdfCosNumber(decodeA));
				decodeArray.Add(new PdfCosNumber(decodeB));
			}

			ImageStream[PdfNames.Decode] = decodeArray;

			Orientation = (PdfImageOrientation)decoder.Orientation;
			Width = decoder.Width;
			Height = decoder.Height;
			
			/* Set bits per component */
			ImageStream[PdfNames.BitsPerComponent]=new PdfCosNumber(8);
			
			/* Set color space */
			switch(decoder.ComponentCount)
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

		private void OnStreamUpdated(Stream innerStream, SaveContext currentState, long endState)
		{
			currentState.SecurityHandler.EncryptStream(innerStream, currentState.Output, (int)endState, 0);
		}

		/// <summary>
		/// Throws an exception. The method is not available in current class.
		/// </summary>
		/// <param name="pdfFilter">Pdf filter to apply.</param>
		public override void ApplyFilter(PdfFilterType pdfFilter)
		{
			// The data is taken from the source stream when written, so it cannot be re-encoded in
			// memory beforehand.
			throw new NotSupportedException("ApplyFilter method is not supported for XL JPEG images");
		}
	}
}
