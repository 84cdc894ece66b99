/*
 * Base for image samplers: it keeps the image, the span mapper and a constant alpha, and its empty
 * virtual PrepareSampling and SampleSpan are for subclasses to override.
 */
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ImageSampler
	{
		internal ImageSampler(PdfVisualImage image, SpanMapper mapper, byte alpha)
		{
			this.image = image;
			this.mapper = mapper;
			this.alpha = alpha;
			this.centreOffsetX = (this.centreOffsetY = 0.5);
			// Pixel centres sit half a pixel in, stored both as 0.5 and as 128 in the 8-bit
			// fixed-point format where 256 is one.
			this.fixedCentreOffsetX = (this.fixedCentreOffsetY = 128);
		}

		internal SpanMapper Mapper
		{
			get
			{
				return this.mapper;
			}
			set
			{
				this.mapper = value;
			}
		}

		internal PdfVisualImage Image
		{
			get
			{
				return this.image;
			}
		}

		internal virtual void PrepareSampling()
		{
		}

		internal virtual void SampleSpan(int[] pixels, int offset, int x, int y, int count)
		{
		}

		protected const int FixedOne = 256;

		protected const int FixedShift = 8;

		protected const int FixedFractionMask = 255;

		protected SpanMapper mapper;

		protected PdfVisualImage image;

		protected int fixedCentreOffsetX;

		protected int fixedCentreOffsetY;

		protected double centreOffsetX;

		protected double centreOffsetY;

		/// <summary>
		/// bytesPerPixel is not set here; Indexed8FilteredSampler sets it to 1.
		/// </summary>
		protected int bytesPerPixel;

		protected byte alpha;
	}
}
