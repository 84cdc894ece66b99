using System;
using System.IO;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a PDF image created from PNG bitmap.
	/// </summary>
	public class PdfPngImage : PdfImage
	{
		/// <summary>
		/// Instantiates new instance of <see cref="T:PdfPngImage"/> class by loading the bitmap from the given file.
		/// </summary>
		/// <param name="fileName">A file name to load the bitmap from.</param>
		public PdfPngImage(string fileName)
		{
			// The file stream is disposed as soon as the constructor returns, so ReadImage must
			// have consumed all data by then.
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				ConstructPdfPngImage(fileStream);
			}
		}

		/// <summary>
		/// Instantiates new instance of <see cref="T:PdfPngImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		public PdfPngImage(Stream stream)
		{
			ConstructPdfPngImage(stream);
		}

		/// <summary>
		/// Decodes the whole PNG into the image dictionary, then derives the color space from its
		/// /ColorSpace entry.
		/// </summary>
		private void ConstructPdfPngImage(Stream stream)
		{
			PngCodec image = new PngCodec();
			image.Initialize(stream);
			base.ImageStream = image.ReadImage();
			this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(base.ImageStream[PdfNames.ColorSpace]);
		}

		/// <summary>
		/// Gets or sets the width, in pixels, of the image.
		/// </summary>
		public override int Width
		{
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

		/// <summary>
		/// Restores the stream position after probing so the caller can read from the same offset;
		/// the stream must be seekable.
		/// </summary>
		internal static bool IsPngImage(Stream stream)
		{
			long currentPosition = stream.Position;
			bool isCodecImage = PngCodec.IsPngImage(stream);
			stream.Position = currentPosition;
			return isCodecImage;
		}
	}
}
