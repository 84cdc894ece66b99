using System;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.PixelProviders;

namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
	/// <summary>
	/// INTERNAL USE ONLY.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ImageRenderingSurface : PdfRenderingSurface
	{
		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="image"></param>
		/// <param name="isMask"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageRenderingSurface(PdfVisualImage image, bool isMask)
		{
			this.isMask = isMask;
			colorSpace = image.ColorSpace;

			if (image.ColorSpace != null)
			{
				if (image.ColorSpace.Type == PdfColorSpaceType.ICC)
				{
					// For ICC images the alternate colour space decides the channel count.
					colorSpace = ((image.ColorSpace) as PdfIccColorSpace).AlternateColorSpace;
				}
			}
			PixelWidth = image.Width;
			PixelHeight = image.Height;
			// With no colour space one channel is assumed; a non-mask image gets one more channel,
			// for alpha.
			channelCount = colorSpace != null ? colorSpace.ColorComponentCount : 1;
			if (!isMask)
			{
				channelCount++;
			}
			Bounds = new BoundingBox(0, 0, PixelWidth, PixelHeight);

			interpolate = image.Interpolate;

			pixelProvider = PixelProvider.CreatePixelProvider(image, isMask);
		}

		private bool isMask;
		private PixelProvider pixelProvider;
		private bool interpolate;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PixelProvider PixelProvider
		{
			get { return pixelProvider; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Interpolate
		{
			get { return interpolate; }
		}

		internal override PdfRenderingSurface CreateSharedBitmapSurface()
		{
			return new ImageRenderingSurface(pixelProvider.Image, isMask);
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="copyData"></param>
		/// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override PdfRenderingSurface CreateCompatibleSurface(int x, int y, int width, int height, bool copyData)
		{
			// Single-channel or colourless images get a single-channel surface; DeviceN gets two
			// channels; anything else gets ARGB ints. copyData is ignored.
			if (colorSpace == null || channelCount == 1)
			{
				return new SingleChannelRenderingSurface(x, y, width, height);
			}

			if (colorSpace.Type == PdfColorSpaceType.DeviceN)
			{
				return new NChannelRenderingSurface(x, y, width, height, 2);
			}

			return new PdfArgbIntRenderingSurface(x, y, width, height);
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="color"></param>
		/// <param name="colorOffset"></param>
		/// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetPixel(int x, int y, byte[] color, int colorOffset)
		{
			pixelProvider.GetPixelAt(x, y, color, colorOffset);
			return channelCount;
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="span"></param>
		/// <param name="spanOffset"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void GetSpan(int x, int y, int width, byte[] span, int spanOffset)
		{
			pixelProvider.GetPixelsAt(x, y, width, span, spanOffset);
		}

		internal override void WriteRawPixels(Stream stream)
		{
			// Writes the image's own encoded stream, not decoded pixels.
			pixelProvider.Image.ImageStream.WriteTo(stream);
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageRenderingSurface Copy()
		{
			// Builds a new surface over a copy of the image, with the mask flag taken from the
			// provider's IsMask.
			return new ImageRenderingSurface(new PdfVisualImage(pixelProvider.Image), pixelProvider.IsMask);
		}
	}
}
