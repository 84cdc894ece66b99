using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a PDF image created from TIFF bitmap.
	/// </summary>
	public class PdfTiffImage : PdfImage
	{
		/// <summary>
		/// Decoder holding all TIFF frames; ActiveFrame picks which one becomes the image
		/// dictionary.
		/// </summary>
		private TiffDecoder stack;
		private int imageIndex = 0;
		private int frameCount = 0;

		/// <summary>
		/// Instantiates new instance of <see cref="PdfTiffImage"/> class by loading the bitmap from the given file.
		/// </summary>
		/// <param name="fileName">A file name to load the bitmap from.</param>
		public PdfTiffImage(string fileName) : this(fileName, 0)
		{
		}

		/// <summary>
		/// Instantiates new instance of <see cref="T:PdfTiffImage"/> class by loading the bitmap from the given file.
		/// </summary>
		/// <param name="fileName">A file name to load the bitmap from.</param>
		/// <param name="frameIndex">TIFF image frame to load. Zero based index.</param>
		public PdfTiffImage(string fileName, int frameIndex)
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				ConstructPdfTiffImage(fileStream, frameIndex);
		}

		/// <summary>
		/// Instantiates new instance of <see cref="PdfTiffImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		public PdfTiffImage(Stream stream) : this(stream, 0)
		{
		}

		/// <summary>
		/// Instantiates new instance of <see cref="PdfTiffImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		/// <param name="frameIndex">TIFF image frame to load. Zero based index.</param>
		public PdfTiffImage(Stream stream, int frameIndex)
		{
			ConstructPdfTiffImage(stream, frameIndex);
		}

		private void ConstructPdfTiffImage(Stream stream, int imageIndex)
		{
			this.stack = new TiffDecoder();
			this.stack.Initialize(stream);
			this.frameCount = stack.Frames.Count;
			// Setting -1 first forces the ActiveFrame setter to convert, since a requested 0 would
			// otherwise equal the field's initial value and be skipped.
			this.imageIndex = -1;
			this.ActiveFrame = imageIndex;
		}

		/// <summary>
		/// Gets the number of frames in TIFF image.
		/// </summary>
		public int FrameCount
		{
			get { return this.frameCount; }
		}

		/// <summary>
		/// Gets or sets currently active TIFF image frame.
		/// </summary>
		public int ActiveFrame
		{
			get { return this.imageIndex; }
			set
			{
				// Setting the same value again does nothing, so no reconversion happens.
				if (value != this.imageIndex)
				{
					// Out-of-range values are clamped, e.g. 7 in a 3-frame file selects frame 2
					// and ActiveFrame then returns 2.
					this.imageIndex = value;
					if (this.imageIndex > this.stack.Frames.Count - 1)
						this.imageIndex = this.stack.Frames.Count - 1;
					if (this.imageIndex < 0)
						this.imageIndex = 0;
					TiffFrame tiffCodec = this.stack.Frames[this.imageIndex];
					if (tiffCodec.TagList.ContainsKey(TiffTags.TIFFTAG_COMPRESSION))
					{
						TiffCompression imageCompression = (TiffCompression)(Int32)tiffCodec.TagList[TiffTags.TIFFTAG_COMPRESSION].ValueOrOffset;
						// Unsupported compressions throw after imageIndex has changed, leaving the
						// index ahead of the current dictionary.
						if (imageCompression == TiffCompression.JPEG || imageCompression == TiffCompression.JPEG2 || imageCompression == TiffCompression.PackBits)
							throw new TiffDecodeException("Unsupported compression mode in TIFF image.");
					}
					int imageWidth = tiffCodec.Width;
					int imageHeight = tiffCodec.Height;
					if (imageWidth * imageHeight == 0)
						throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
					// The stream is never disposed here, so the file-name constructor relies on
					// conversion completing inside its using block.
					base.ImageStream = tiffCodec.ConvertToCosImage(false);
					this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(base.ImageStream[PdfNames.ColorSpace]);
				}
			}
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
		/// Gets the source X resolution of the TIFF image, in dots per inch.
		/// </summary>
		public double SourceXResolution
		{
			get { return this.stack.Frames[this.imageIndex].XResolution; }
		}

		/// <summary>
		/// Gets the source Y resolution of the TIFF image, in dots per inch.
		/// </summary>
		public double SourceYResolution
		{
			get { return this.stack.Frames[this.imageIndex].YResolution; }
		}

		internal static bool IsTiffImage(Stream stream)
		{
			// Checks the 4-byte header: byte order "II" or "MM" followed by 42 in either byte
			// order.
			byte[] buf = new byte[4];
			int numRead = stream.Read(buf, 0, 4);
			// Seeks back by the bytes actually read, so a short stream is restored correctly.
			stream.Seek(-numRead, SeekOrigin.Current);
			return ((buf[0] == 0x49 && buf[1] == 0x49) || (buf[0] == 0x4D && buf[1] == 0x4D)) && ((buf[2] == 0x2a && buf[3] == 0) || (buf[2] == 0 && buf[3] == 0x2a));
		}
	}
}
