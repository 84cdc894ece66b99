/*
 * Defines the base that each pixel reader derives from, plus the factory that picks one for an
 * image by its color space. A provider holds the image and a mask flag. Subclasses implement
 * reading one pixel or a run at (x, y), and a helper turns a flat pixel index into those
 * coordinates. CreatePixelProvider first resolves the effective color space, then builds the
 * matching reader and sets its mask flag.
 */
using System;
using Mivoza.Pdf.Graphics;
using System.ComponentModel;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.Core.PixelProviders
{
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public abstract class PixelProvider
	{
		protected bool isMask;
		protected Mivoza.Pdf.Content.PdfVisualImage image;

		protected PixelProvider(Mivoza.Pdf.Content.PdfVisualImage image)
		{
			this.image = image;
			this.isMask = false;
		}

        internal bool IsMask { get { return isMask; } }

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public Mivoza.Pdf.Content.PdfVisualImage Image
		{
			get { return image; }
			set { this.image = value; }
		}

		internal abstract void GetPixelAt(int x, int y, byte[] outValue, int outPos);

		internal abstract void GetPixelsAt(int x, int y, int count, byte[] outValues, int outPos);

		internal void GetPixelAt(int x, byte[] outValue, int outPos)
		{
			// Treats x as a row-major index: with a Width of 100, index 250 gives y = 2 and x =
			// 50.
			int y = x / image.Width;
			x %= image.Width;

			GetPixelAt(x, y, outValue, outPos);
		}

		internal static PixelProvider CreatePixelProvider(Mivoza.Pdf.Content.PdfVisualImage image, bool isMask)
		{
			PixelProvider pixelProvider = null;

			// An image with no color space is read as DeviceGray.
			PdfColorSpaceType colorSpaceType = PdfColorSpaceType.DeviceGray;
			if (image.ColorSpace != null)
			{
				colorSpaceType = image.ColorSpace.Type;
				if (colorSpaceType == PdfColorSpaceType.ICCBased)
				{
					var iccColorSpace = image.ColorSpace as PdfIccColorSpace;
					// An ICC-based space is read through its alternate. If that is also ICC-based,
					// the component count picks gray, RGB or CMYK, and any other count stays
					// ICCBased and reaches the exception below.
					colorSpaceType = iccColorSpace.AlternateColorSpace.Type;
					if (colorSpaceType == PdfColorSpaceType.ICCBased)
					{
						switch (iccColorSpace.ColorComponents)
						{
							case 1:
								colorSpaceType = PdfColorSpaceType.DeviceGray;
								break;
							case 3:
								colorSpaceType = PdfColorSpaceType.DeviceRgb;
								break;
							case 4:
								colorSpaceType = PdfColorSpaceType.DeviceCmyk;
								break;
						}
					}
				}
			}

			switch (colorSpaceType)
			{
                case PdfColorSpaceType.DeviceRgb:
                case PdfColorSpaceType.CalRgb:
				{
					pixelProvider = new RgbPixelProvider(image);
					break;
				}
				case PdfColorSpaceType.DeviceCmyk:
				{
					pixelProvider = new CmykPixelProvider(image);
					break;
				}
				case PdfColorSpaceType.DeviceGray:
				case PdfColorSpaceType.CalGray:
				{
					pixelProvider = new GrayPixelProvider(image, isMask);
					break;
				}
				case PdfColorSpaceType.Indexed:
				{
					pixelProvider = new IndexedPixelProvider(image);
					break;
				}
				case PdfColorSpaceType.Separation:
				{
					pixelProvider = new SeparationPixelProvider(image);
					break;
				}
				case PdfColorSpaceType.DeviceN:
				{
					pixelProvider = new ColorSpacePixelProvider(image);
					break;
				}
                case PdfColorSpaceType.Lab:
                {
                    // Lab images go through the RGB reader, which copies their three components
                    // unchanged.
                    pixelProvider = new RgbPixelProvider(image);
                    break;
                }
				default:
					throw new NotImplementedException("PixelProvider: ColorSpace not supported");
			}

			// Set after construction so that each provider, not only the gray one, carries the
			// caller's flag.
			pixelProvider.isMask = isMask;

			return pixelProvider;
		}
	}
}
