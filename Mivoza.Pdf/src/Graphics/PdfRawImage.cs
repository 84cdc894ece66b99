using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a PDF image created from raw image.
	/// </summary>
	public class PdfRawImage : PdfImage
	{
		/// <summary>
		/// Instantiates new instance of <see cref="T:PdfRawImage"/> class by loading the bitmap from the given file.
		/// </summary>
		/// <param name="fileName">A file name to load the bitmap from.</param>
		public PdfRawImage(string fileName) : this(fileName, true)
		{
		}

		/// <summary>
		/// Instantiates new instance of <see cref="PdfRawImage"/> class by loading the bitmap from the given file.
		/// </summary>
		/// <param name="fileName">A file name to load the bitmap from.</param>
		/// <param name="compress">True to compress the image, otherwise false.</param>
		public PdfRawImage(string fileName, bool compress)
		{
			// The file is closed when the constructor returns, while the image dictionary keeps
			// the wrapping stream built from it.
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				ConstructPdfRawImage(fileStream, compress);
		}

		/// <summary>
		/// Instantiates new instance of <see cref="PdfRawImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		public PdfRawImage(Stream stream) : this(stream, true)
		{
		}

		/// <summary>
		/// Instantiates new instance of <see cref="PdfRawImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		/// <param name="compress">True to compress the image, otherwise false.</param>
		public PdfRawImage(Stream stream, bool compress)
		{
			ConstructPdfRawImage(stream, compress);
		}

		/// <summary>
		/// No /Width, /Height or color space is set here; callers must supply them through the
		/// properties.
		/// </summary>
		private void ConstructPdfRawImage(Stream stream, bool compress)
		{
			PdfBlockStream imageStream = null;
			if (compress)
			{
				// With compression the data is wrapped in an encoder and the dictionary is marked
				// /FlateDecode so readers inflate it.
				imageStream = Filter.CreateDataEncoder(stream);
				this.ImageStream[PdfNames.Filter] = PdfNames.FlateDecode;
			}
			else
			{
				// Without compression the stream is wrapped as is and no /Filter entry is written.
				imageStream = new PdfBlockStream();
				imageStream.AppendFrom(stream);
			}
			this.ImageStream.InternalStream = imageStream;
		}

		/// <summary>
		/// Gets or sets the width, in pixels, of the image.
		/// </summary>
		public override int Width
		{
			// Returns 0 until a width has been assigned, because raw data carries no size.
			get { return this.ImageStream.GetInt("/Width", 0); }
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
				this.ImageStream[PdfNames.Width] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets the height, in pixels, of the image.
		/// </summary>
		public override int Height
		{
			get { return this.ImageStream.GetInt("/Height", 0); }
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
				this.ImageStream[PdfNames.Height] = new PdfCosNumber(value);
			}
		}
	}
}
