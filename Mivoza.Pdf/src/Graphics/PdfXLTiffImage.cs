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
	public class PdfXLTiffImage : PdfImage
	{
		/// <summary>
		/// Decoder holding every frame of the TIFF; the frame-resolution properties read from its
		/// work list by the current index.
		/// </summary>
		private TiffDecoder stack;
		private int currentImageIndex = 0;
		private int currentFrameCount = 0;

		/// <summary>
		/// Instantiates new instance of <see cref="PdfXLTiffImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		public PdfXLTiffImage(Stream stream) : this(stream, 0)
		{
		}

		/// <summary>
		/// Instantiates new instance of <see cref="PdfXLTiffImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		/// <param name="disposeStream">A value indicating whether to release this instance of PdfImage to release file locks.</param>
		public PdfXLTiffImage(Stream stream, bool disposeStream) : this(stream, 0, disposeStream)
		{
		}

		/// <summary>
		/// Instantiates new instance of <see cref="T:PdfXLTiffImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		/// <param name="frameIndex">TIFF image frame to load. Zero based index.</param>
		public PdfXLTiffImage(Stream stream, int frameIndex) : this(stream, frameIndex, false)
		{
		}

		/// <summary>
		/// Instantiates new instance of <see cref="T:PdfXLTiffImage"/> class by loading the bitmap from the given stream.
		/// </summary>
		/// <param name="stream">A stream to load the bitmap from.</param>
		/// <param name="frameIndex">TIFF image frame to load. Zero based index.</param>
		/// <param name="disposeStream">A value indicating whether to release this instance of PdfImage to release file locks.</param>
		public PdfXLTiffImage(Stream stream, int frameIndex, bool disposeStream)
		{
			// The frame index is clamped rather than validated, so any out-of-range value selects
			// the first or last frame.
			ConstructPdfXLTiffImage(stream, frameIndex, disposeStream);
		}

		private void ConstructPdfXLTiffImage(Stream stream, int imageIndex, bool disposeStream)
		{
			this.stack = new TiffDecoder();
			// Initialization differs from PdfTiffImage, which calls Initialize with only the
			// stream.
			this.stack.Initialize(stream, 0, false, true);
			// Frame count is captured once at construction; the frame cannot be changed afterwards
			// because SetImageIndex is private.
			currentFrameCount = stack.Frames.Count;
			SetImageIndex(imageIndex, disposeStream);
		}

		/// <summary>
		/// Gets the number of frames in TIFF image.
		/// </summary>
		public int FrameCount
		{
			get { return currentFrameCount; }
		}

		/// <summary>
		/// Gets or sets the width, in pixels, of the image.
		/// </summary>
		public override int Width
		{
			// Reads the image dictionary, so it returns 0 when /Width is absent.
			get { return this.ImageStream.GetInt("/Width", 0); }
			set
			{
				// Zero and negative sizes are rejected before the dictionary is touched, so a
				// failed set leaves the old value.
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
			// Uses the clamped index, so this never reads past the work list once construction
			// succeeded.
			get { return this.stack.Frames[this.currentImageIndex].XResolution; }
		}

		/// <summary>
		/// Gets the source Y resolution of the TIFF image, in dots per inch.
		/// </summary>
		public double SourceYResolution
		{
			get { return this.stack.Frames[this.currentImageIndex].YResolution; }
		}

		/// <summary>
		/// Clamps to the last frame first and then to zero, so an empty work list ends at index 0
		/// and the list access below throws.
		/// </summary>
		private void SetImageIndex(int imageIndex, bool disposeStream)
		{
			if (imageIndex > this.stack.Frames.Count - 1)
				imageIndex = this.stack.Frames.Count - 1;
			if (imageIndex < 0)
				imageIndex = 0;
			this.currentImageIndex = imageIndex;
			TiffFrame tiffCodec = this.stack.Frames[imageIndex];
			// JPEG, JPEG2 and PackBits frames are refused before any conversion; a frame with no
			// compression tag passes.
			if (tiffCodec.TagList.ContainsKey(TiffTags.TIFFTAG_COMPRESSION))
			{
				TiffCompression imageCompression = (TiffCompression)(Int32)tiffCodec.TagList[TiffTags.TIFFTAG_COMPRESSION].ValueOrOffset;
				if (imageCompression == TiffCompression.JPEG || imageCompression == TiffCompression.JPEG2 || imageCompression == TiffCompression.PackBits)
					throw new TiffDecodeException("Unsupported compression mode in TIFF image.");
			}
			int imageWidth = tiffCodec.Width;
			int imageHeight = tiffCodec.Height;
			// A zero product means either dimension is zero; e.g. 640 by 0 gives 0 and is
			// rejected.
			if (imageWidth * imageHeight == 0)
				throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
			// The disposeStream flag is handed to the codec, which decides whether the source
			// stream is released after conversion.
			base.ImageStream = tiffCodec.ConvertToCosImage(disposeStream);
			// Color space must be rebuilt from the new dictionary so it matches the selected
			// frame.
			this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(base.ImageStream[PdfNames.ColorSpace]);
		}

		/// <summary>
		/// Not supported method for XL TIFF images.
		/// </summary>
		/// <param name="pdfFilter">PDF filter to filter the stream.</param>
		public override void ApplyFilter(PdfFilterType pdfFilter)
		{
			// Always throws for this type.
			throw new NotSupportedException("ApplyFilter method is not supported for XL TIFF images");
		}
	}
}
