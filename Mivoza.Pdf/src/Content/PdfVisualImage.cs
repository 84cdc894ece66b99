/*
 * Describes one image taken from a PDF: its COS stream, pixel size, color settings, an optional
 * mask image, an optional chroma-key range, and the extracted pixel data held in ImageStream. Save
 * either copies that data unchanged or hands it to WriteTiff or WritePng. JPEG and JPEG 2000
 * sources are first decoded again from the COS stream. Both writers choose encoder settings from
 * the color space and convert other color spaces to RGB pixel by pixel. The Clear methods zero
 * pixels in place in the first strip of the pixel data, using byte arithmetic chosen by bits per
 * pixel. Save and WritePng rewind the streams they read, so the same image can be saved again.
 */
using System;
using System.IO;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Defines properties and methods of an image.
	/// </summary>
	public class PdfVisualImage
	{
		PdfCosStream cosStream;
		bool isImageMask;
		PdfVisualImageFormat imageFormat;
		int width;
		int height;
		/// <summary>
		/// Set directly or derived by the ImageCorners setter.
		/// </summary>
		double displayWidth;
		double displayHeight;
		double dpiX;
		double dpiY;
		string imageID;
		/// <summary>
		/// The ImageCorners setter reads entries 0, 1 and 3, so an assigned array needs at least
		/// four points.
		/// </summary>
		PdfPoint[] imageCorners;
		/// <summary>
		/// Pixel data read by Save and edited in place by the Clear methods. Those methods expect a
		/// PdfImageStream and work only on its first strip.
		/// </summary>
		PdfStream actualImageStream;
		/// <summary>
		/// WritePng uses this image's pixel data as alpha when its size matches and it has 8 bits
		/// per component.
		/// </summary>
		PdfVisualImage mask;
		/// <summary>
		/// WritePng reads six values as inclusive minimum and maximum pairs for red, green and
		/// blue.
		/// </summary>
		int[] chromaKeyMask;
		int bitsPerComponent;
		PdfColorSpace colorSpace;
		byte[] palette;

		internal PdfVisualImage()
		{
		}

		/// <summary> 
		/// Initializes a new instance of <see cref="PdfVisualImage"/>.
		/// </summary>
		/// <param name="source">The source <see cref="PdfVisualImage"/> instance.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfVisualImage(PdfVisualImage source)
		{
			// Most fields are shared by reference with the source, including the COS stream, the
			// corners array, the color space and the chroma-key array. The pixel stream goes
			// through Clone, and the mask is copied through this constructor again.
			cosStream = source.cosStream;
			isImageMask = source.isImageMask;
			imageFormat = source.imageFormat;
			width = source.width;
			height = source.height;
			displayWidth = source.displayWidth;
			displayHeight = source.displayHeight;
			dpiX = source.dpiX;
			dpiY = source.dpiY;
			imageID = source.imageID;
			imageCorners = source.imageCorners;
			actualImageStream = source.actualImageStream != null ? source.actualImageStream.Clone() : null;
			bitsPerComponent = source.bitsPerComponent;
			colorSpace = source.colorSpace;
			chromaKeyMask = source.chromaKeyMask;
			
			if (source.mask != null)
			{
				mask = new PdfVisualImage(source.mask);
			}
		}

		/// <summary>
		/// Gets image <see cref="PdfCosStream"/> instance. This value may be null if this
		/// image was created by rendering operation.
		/// </summary>
		public PdfCosStream CosStream
		{
			get
			{
				return cosStream;
			}

			internal set
			{
				cosStream = value;
			}
		}

		/// <summary>
		/// Gets whether image is image mask. Image mask are used as stensil or masking operators.
		/// This value is true if image is image mask.
		/// </summary>
		public bool IsImageMask
		{
			get
			{
				return isImageMask;
			}

			internal set
			{
				isImageMask = value;
			}
		}

		/// <summary>
		/// Indicates whether image should be interpolated. Value is False when the image does not specify it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Interpolate
		{
			get
			{
				bool result = false;
				// A missing entry, or one that is not a boolean, reads as false.
				PdfCosBoolean value = cosStream[PdfNames.Interpolate] as PdfCosBoolean;

				if (value != null)
				{
					result = value.Value;
				}

				return result;
			}
		}

		/// <summary>
		/// Gets image format.
		/// </summary>
		public PdfVisualImageFormat ImageFormat
		{
			get
			{
				return imageFormat;
			}

			internal set
			{
				imageFormat = value;
			}
		}

		/// <summary>
		/// Gets image width.
		/// </summary>
		public int Width
		{
			get
			{
				return width;
			}

			internal set
			{
				width = value;
			}
		}

		/// <summary>
		/// Gets image height.
		/// </summary>
		public int Height
		{
			get
			{
				return height;
			}

			internal set
			{
				height = value;
			}
		}

		/// <summary>
		/// Gets or sets image display width within a container.
		/// </summary>
		public double DisplayWidth
		{
			get
			{
				return displayWidth;
			}

			internal set
			{
				displayWidth = value;
			}
		}


		/// <summary>
		/// Gets or sets image display height within a container.
		/// </summary>
		public double DisplayHeight
		{
			get
			{
				return displayHeight;
			}

			internal set
			{
				displayHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets image horizontal dot per inch value.
		/// </summary>
		public double DpiX
		{
			get
			{
				return dpiX;
			}

			internal set
			{
				dpiX = value;
			}
		}


		/// <summary>
		/// Gets or sets image vertical dot per inch value.
		/// </summary>
		public double DpiY
		{
			get
			{
				return dpiY;
			}

			internal set
			{
				dpiY = value;
			}
		}

		/// <summary>
		/// Gets or sets image ID.
		/// </summary>
		public string ImageID
		{
			get
			{
				return imageID;
			}

			internal set
			{
				imageID = value;
			}
		}

		/// <summary>
		/// Gets or sets image corners.
		/// </summary>
		public PdfPoint[] ImageCorners
		{
			get
			{
				return imageCorners;
			}

			internal set
			{
				imageCorners = value;

				// Display width is the distance from corner 0 to corner 1, and display height the
				// distance from corner 0 to corner 3. For corners (0,0), (3,4), any point, and
				// (0,2), the width is 5 and the height is 2.
				displayWidth = Math.Sqrt((imageCorners[0].X - imageCorners[1].X) * (imageCorners[0].X - imageCorners[1].X) + (imageCorners[0].Y - imageCorners[1].Y) * (imageCorners[0].Y - imageCorners[1].Y));
				displayHeight = Math.Sqrt((imageCorners[0].X - imageCorners[3].X) * (imageCorners[0].X - imageCorners[3].X) + (imageCorners[0].Y - imageCorners[3].Y) * (imageCorners[0].Y - imageCorners[3].Y));
			}
		}

		/// <summary>
		/// Gets or sets image stream which contains image data.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream ImageStream
		{
			get
			{
				return actualImageStream;
			}

			set
			{
				actualImageStream = value;
			}
		}

		/// <summary>
		/// Gets image mask associated with this image.
		/// </summary>
		public PdfVisualImage Mask
		{
			get
			{
				return mask;
			}

			internal set
			{
				mask = value;
			}
		}

		/// <summary>
		/// Gets chroma key mask range for this image.
		/// </summary>
		public int[] ChromaKeyMask
		{
			get
			{
				return chromaKeyMask;
			}

			internal set
			{
				chromaKeyMask = value;
			}
		}

		/// <summary>
		/// Gets image number of bit per color component.
		/// </summary>
		public int BitsPerComponent
		{
			get
			{
				return bitsPerComponent;
			}

			internal set
			{
				bitsPerComponent = value;
			}
		}

		/// <summary>
		/// Gets image <see cref="PdfColorSpace"/>.
		/// </summary>
		public PdfColorSpace ColorSpace
		{
			get
			{
				return colorSpace;
			}

			internal set
			{
				colorSpace = value;
			}
		}

		/// <summary>
		/// Gets or sets palette.
		/// </summary>
		public byte[] Palette
		{
			get
			{
				return palette;
			}

			internal set
			{
				palette = value;
			}
		}

		/// <summary>
		/// Saves image to a stream.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> instance to save image to.</param>
		/// <param name="imageSaveFormat">Image save format</param>
		public void Save(Stream stream, PdfVisualImageSaveFormat imageSaveFormat)
		{
			// Without extracted pixel data no format can be written.
			if (actualImageStream == null)
			{
				throw new InvalidOperationException("Image data has not been extracted for this image.");
			}

			if (imageSaveFormat == PdfVisualImageSaveFormat.Native)
			{
				// Native writes the stored data unchanged.
				actualImageStream.WriteTo(stream);
			}
			else
			{
				PdfStream cosImageDataStream = actualImageStream;

				if (imageFormat == PdfVisualImageFormat.Jpeg || imageFormat == PdfVisualImageFormat.Jpeg2000)
				{
					// For JPEG and JPEG 2000, the stream decoded from the COS stream replaces the
					// stored data for the Raw, TIFF and PNG paths.
					cosImageDataStream = Imaging.PdfImageDecoder.DecodeImage(cosStream).ImageStream;
				}

				switch (imageSaveFormat)
				{
					case PdfVisualImageSaveFormat.Raw:
						{
							cosImageDataStream.WriteTo(stream);
						}

						break;

					case PdfVisualImageSaveFormat.Tiff:
					case PdfVisualImageSaveFormat.TiffZipCompressed:
					case PdfVisualImageSaveFormat.TiffLzwCompressed:
						{
							// The integer value of the save format is passed to the encoder as the
							// compression type.
							WriteTiff(cosImageDataStream, stream, (int)imageSaveFormat);
						}

						break;

					case PdfVisualImageSaveFormat.Png:
						{
							WritePng(cosImageDataStream, stream);
						}

						break;
				}
			}

			// Rewinds the stored data so a later save or clear starts at its beginning. A save
			// format not listed in the switch writes nothing.
			actualImageStream.Position = 0;
		}

		void WriteTiff(PdfStream imageUncompressedStream, Stream stream, int compressionType)
		{
			// A missing color space counts as gray, and an ICC-based space is classified by its
			// alternate space.
			PdfColorSpaceType colorSpaceType = PdfColorSpaceType.Gray;

			if (colorSpace != null)
			{
				colorSpaceType = colorSpace.Type;
			}

			if (colorSpaceType == PdfColorSpaceType.IccBased)
			{
				colorSpaceType = (colorSpace as PdfIccColorSpace).AlternateColorSpace.Type;
			}

			// 1-bit gray data is CCITT-encoded before the TIFF encoder wraps it.
			if (bitsPerComponent == 1 && colorSpaceType == PdfColorSpaceType.Gray)
			{
				CcittEncoder ccittEncoder = new CcittEncoder(width, height, imageUncompressedStream, true);
				PdfStream imageCompressedStream = ccittEncoder.Encode();
				short photometricInterpretation = 1;

				// Photometric 0 is used when /ImageMask is true. When there is no /ImageMask
				// entry, 0 is used if /DecodeParms has /BlackIs1 true. Every other case keeps 1.
				if (cosStream[PdfNames.ImageMask] != null)
				{
					photometricInterpretation = (short)(cosStream.GetBool("/ImageMask", false) ? 0 : 1);
				}
				else
				{
					PdfCosDictionary decodeParms = cosStream[PdfNames.DecodeParms] as PdfCosDictionary;

					if (decodeParms != null)
					{
						photometricInterpretation = (short)(decodeParms.GetBool("/BlackIs1", false) ? 0 : 1);
					}
				}

				TiffEncoder tiffEncoder = new TiffEncoder(width, height, imageCompressedStream);
				tiffEncoder.BitsPerComponent = bitsPerComponent;
				tiffEncoder.PhotometricInterpretation = photometricInterpretation;
				tiffEncoder.EncodeFrame(stream, 3, compressionType);
			}
			else
			{
				TiffEncoder tiffEncoder = new TiffEncoder(width, height, imageUncompressedStream);
				tiffEncoder.BitsPerComponent = bitsPerComponent;
				// This reads the type of colorSpace itself, not the alternate, so an ICC-based
				// space falls to the default conversion.
				PdfColorSpaceType colorSpaceType2 = colorSpace.Type;

				switch (colorSpaceType2)
				{
					case PdfColorSpaceType.Rgb:
					case PdfColorSpaceType.CalRgb:
						{
							tiffEncoder.PhotometricInterpretation = 2;
						}

						break;

					case PdfColorSpaceType.Gray:
					case PdfColorSpaceType.CalGray:
						{
							tiffEncoder.PhotometricInterpretation = 0;
						}

						break;

					case PdfColorSpaceType.Indexed:
						{
							// Init is called before RgbColorTable is read into the encoder
							// palette.
							tiffEncoder.PhotometricInterpretation = 3;
							(colorSpace as PdfIndexedColorSpace).Init();
							tiffEncoder.Palette = (colorSpace as PdfIndexedColorSpace).RgbColorTable;
						}

						break;

					case PdfColorSpaceType.Cmyk:
						{
							tiffEncoder.PhotometricInterpretation = 5;
						}

						break;

					default:
						{
							// Other spaces become 8-bit RGB. Each component is read as one byte
							// and scaled to 0..1 before ConvertToRgb, so a CMYK pixel 255,0,0,0 is
							// passed as 1.0,0,0,0.
							PdfBlockStream cosRgbStream = new PdfBlockStream();
							byte[] rgb = new byte[3];
							byte[] components = new byte[colorSpace.ColorComponentCount];
							double[] doubleComponents = new double[colorSpace.ColorComponentCount];

							for (int j = 0; j < height; j++)
							{
								for (int i = 0; i < width; i++)
								{
									int count = imageUncompressedStream.Read(components, 0, components.Length);

									for (int m = 0; m < doubleComponents.Length; m++)
									{
										doubleComponents[m] = components[m] / 255.0;
									}

									colorSpace.ConvertToRgb(doubleComponents, 0, rgb, 0);

									cosRgbStream.Write(rgb, 0, 3);
								}
							}

							// Rewinds the converted data so the encoder reads it from the first
							// pixel, and it replaces the encoder input.
							cosRgbStream.Position = 0;
							tiffEncoder.Input = cosRgbStream;
							tiffEncoder.PhotometricInterpretation = 2;
						}

						break;
				}

				tiffEncoder.EncodeFrame(stream, 3, compressionType);
			}
		}

		void WritePng(PdfStream imageUncompressedStream, Stream stream)
		{
			bool applyStencilAlphaMask = false;
			PdfStream alphaMaskImageData = null;

			// All four conditions must hold before the mask data is used. It is rewound so alpha
			// bytes line up with pixels from the first one.
			if (mask != null)
			{
				if (mask.Width == Width)
				{
					if (mask.Height == Height)
					{
						if (mask.BitsPerComponent == 8)
						{
							alphaMaskImageData = mask.actualImageStream;
							alphaMaskImageData.Position = 0;
							applyStencilAlphaMask = true;
						}
					}
				}
			}

			// A chroma key with at least six values also asks for alpha, even when no usable mask
			// exists.
			if (chromaKeyMask != null)
			{
				if (chromaKeyMask.Length >= 6)
				{
					applyStencilAlphaMask = true;
				}
			}

			// As in WriteTiff, a null space counts as gray and an ICC-based space uses its
			// alternate type.
			PdfColorSpaceType colorSpaceType = PdfColorSpaceType.Gray;

			if (colorSpace != null)
			{
				colorSpaceType = colorSpace.Type;
			}

			if (colorSpaceType == PdfColorSpaceType.IccBased)
			{
				colorSpaceType = (colorSpace as PdfIccColorSpace).AlternateColorSpace.Type;
			}

			switch (colorSpaceType)
			{
				case PdfColorSpaceType.Rgb:
				case PdfColorSpaceType.CalRgb:
				case PdfColorSpaceType.Gray:
				case PdfColorSpaceType.CalGray:
				case PdfColorSpaceType.Indexed:
					break;

				default:
					{
						// Other spaces are converted per pixel to RGB, or to RGBA with one mask
						// byte per pixel as alpha. Only mask alpha is added on this path.
						PdfBlockStream cosRgbaStream = new PdfBlockStream();
						int nc = 3;

						if (alphaMaskImageData != null)
						{
							nc = nc + 1;
						}

						byte[] rgba = new byte[nc];
						byte[] components = new byte[colorSpace.ColorComponentCount];
						double[] doubleComponents = new double[colorSpace.ColorComponentCount];

						for (int j = 0; j < height; j++)
						{
							for (int i = 0; i < width; i++)
							{
								int count = imageUncompressedStream.Read(components, 0, components.Length);

								for (int m = 0; m < doubleComponents.Length; m++)
								{
									doubleComponents[m] = components[m] / 255.0;
								}

								colorSpace.ConvertToRgb(doubleComponents, 0, rgba, 0);

								if (alphaMaskImageData != null)
								{
									rgba[3] = (byte)alphaMaskImageData.ReadByte();
								}

								cosRgbaStream.Write(rgba, 0, rgba.Length);
							}
						}

						cosRgbaStream.Position = 0;

						PngEncoder rgbPngEncoder = new PngEncoder(width, height, cosRgbaStream);
						rgbPngEncoder.BitsPerComponent = bitsPerComponent;
						rgbPngEncoder.Encode(stream);

						if (alphaMaskImageData != null)
						{
							alphaMaskImageData.Position = 0;
						}
					}

					// Returning here skips the chroma-key and encoder steps below, since this path
					// has already written the PNG.
					return;
			}

			// Alpha is added only when the color space's own type is RGB or CalRGB. An ICC-based
			// space with an RGB alternate keeps its original type and gets no alpha.
			if (colorSpace != null && applyStencilAlphaMask)
			{
				if (colorSpace.Type == PdfColorSpaceType.Rgb || colorSpace.Type == PdfColorSpaceType.CalRgb)
				{
					byte[] rgba = new byte[4];
					// Three bytes are read per pixel from the start of the data, giving 8-bit RGB
					// samples.
					imageUncompressedStream.Position = 0;
					PdfBlockStream cosRgbaStream = new PdfBlockStream();

					for (int i = 0; i < width * height; i++)
					{
						imageUncompressedStream.Read(rgba, 0, 3);

						// When both a mask and a chroma key exist, the mask's alpha is used.
						if (alphaMaskImageData != null)
						{
							rgba[3] = (byte)alphaMaskImageData.ReadByte();
						}
						else
						{
							// With key 0,10,200,255,0,10, pixel (5,230,3) lies inside all three
							// ranges and gets alpha 0. A pixel outside any one range keeps alpha
							// 255.
							byte alpha = 255;

							if (rgba[0] >= chromaKeyMask[0] && rgba[0] <= chromaKeyMask[1] &&
								rgba[1] >= chromaKeyMask[2] && rgba[1] <= chromaKeyMask[3] &&
								rgba[2] >= chromaKeyMask[4] && rgba[2] <= chromaKeyMask[5])
							{
								alpha = 0;
							}

							rgba[3] = alpha;
						}

						cosRgbaStream.Write(rgba, 0, rgba.Length);
					}

					cosRgbaStream.Position = 0;
					// The RGBA stream replaces the input, so the encoder below reads four bytes
					// per pixel.
					imageUncompressedStream = cosRgbaStream;
				}
			}

			PngEncoder pngEncoder = new PngEncoder(width, height, imageUncompressedStream);
			pngEncoder.BitsPerComponent = bitsPerComponent;

			// Without a color space the PNG is written as gray. An ICC-based space passes its own
			// type to the encoder.
			if (colorSpace == null)
			{
				pngEncoder.ColorSpaceType = PdfColorSpaceType.Gray;
			}
			else if (colorSpace.Type == PdfColorSpaceType.Indexed)
			{
				pngEncoder.ColorSpaceType = colorSpace.Type;
				(colorSpace as PdfIndexedColorSpace).Init();
				pngEncoder.Palette = (colorSpace as PdfIndexedColorSpace).RgbColorTable;
			}
			else
			{
				pngEncoder.ColorSpaceType = colorSpace.Type;
			}

			pngEncoder.Encode(stream);

			// Rewinds the mask data so a later save reads its alpha from the start again.
			if (alphaMaskImageData != null)
			{
				alphaMaskImageData.Position = 0;
			}
		}

		internal void ClearAll()
		{
			PdfImageStream stream = actualImageStream as PdfImageStream;
			// Zeroes every byte of the first strip at once, whatever the bits per pixel.
			Array.Clear(stream.Strips[0], 0, stream.Strips[0].Length);
		}

		internal void ClearRectangle(int startX, int startY, int endX, int endY)
		{
			// Rows startY through endY are cleared inclusively. If startY is greater than endY,
			// nothing happens. ClearRow skips rows outside the image.
			for (int i = startY; i <= endY; i++)
			{
				ClearRow(startX, endX, i);
			}
		}

		internal void ClearRow(int startX, int endX, int row)
		{
			// An endX of -1 means there is nothing to clear on this row.
			if (endX == -1)
			{
				return;
			}

			// Reversed bounds are swapped, so 8..3 clears the same pixels as 3..8.
			if (endX < startX)
			{
				int tmp = endX;
				endX = startX;
				startX = tmp;
			}

			if (row < 0 || row >= height)
			{
				return;
			}

			// Bounds are clamped to the image. With width 100, the range 120..150 becomes 120..99
			// and is skipped below.
			if (startX < 0)
			{
				startX = 0;
			}

			if (endX >= width)
			{
				endX = width - 1;
			}

			if (startX > endX)
			{
				return;
			}

			// Image masks and images without a color space count as 1 bit per pixel. Otherwise the
			// count is bits per component times component count, so 8-bit RGB gives 24 and 8-bit
			// CMYK gives 32. Any other count throws.
			int bitsPerPixel = 1;

			if (isImageMask == false)
			{
				if (colorSpace != null)
				{
					bitsPerPixel = bitsPerComponent * colorSpace.ColorComponentCount;
				}
			}

			switch (bitsPerPixel)
			{
				case 1:
					ClearRow1Bpp(startX, endX, row);
					break;

				case 8:
					ClearRow8Bpp(startX, endX, row);
					break;

				case 24:
					ClearRow24Bpp(startX, endX, row);
					break;

				case 32:
					ClearRow32Bpp(startX, endX, row);
					break;

				default:
					throw new PdfUnsupportedDataException("Image format not supported for redaction.");

			}
		}

		void ClearRow1Bpp(int startX, int endX, int row)
		{
			PdfImageStream stream = actualImageStream as PdfImageStream;
			int number = endX - startX + 1;
			// Rows are padded to whole bytes. With width 10 a row takes 2 bytes, so row 3 starting
			// at x 9 begins at byte 7 with bit offset 1.
			long startIndex = ((width + 7L) / 8) * row + startX / 8;

			if (startIndex >= stream.Strips[0].Length)
			{
				return;
			}

			int index = (int)startIndex;
			int offset = startX % 8;

			byte value = stream.Strips[0][index];
			// Up to 8 minus offset pixels fall in the first byte. The pixels after it are cleared
			// as whole zero bytes, then any leftovers in the top bits of the next byte.
			int numbits = Math.Min(number, 8 - offset);
			int mask = (255 >> offset);
			mask <<= 8 - (offset + numbits);
			mask = ~mask;

			stream.Strips[0][index] = (byte)(value & mask);
			index++;
			number -= numbits;

			// Whole bytes are zeroed only while eight or more pixels remain and the index is
			// inside the strip.
			for (; number >= 8 && index < stream.Strips[0].Length; number -= 8)
			{
				stream.Strips[0][index] = 0;
				index++;
			}

			if (number > 0 && index < stream.Strips[0].Length)
			{
				value = stream.Strips[0][index];
				// With 3 leftover pixels the mask keeps the low five bits, 00011111, which clears
				// the three most significant bits.
				mask = ~(255 << (8 - number));
				value = (byte)(value & mask);
				stream.Strips[0][index] = value;
			}
		}

		void ClearRow8Bpp(int startX, int endX, int row)
		{
			PdfImageStream stream = actualImageStream as PdfImageStream;
			// Uses one byte per pixel with no row padding. With width 50, row 2 and x 7, clearing
			// starts at byte 107.
			long startIndex = (long)width * row + startX;

			if (startIndex >= stream.Strips[0].Length)
			{
				return;
			}

			int index = (int)startIndex;

			for (int i = startX; i <= endX && index < stream.Strips[0].Length; i++)
			{
				stream.Strips[0][index++] = 0;
			}
		}

		void ClearRow24Bpp(int startX, int endX, int row)
		{
			PdfImageStream stream = actualImageStream as PdfImageStream;
			// Uses three bytes per pixel with no row padding. A pixel is cleared only while all
			// three of its bytes fit in the strip.
			long startIndex = (long)width * 3 * row + 3L * startX;

			if (startIndex >= stream.Strips[0].Length)
			{
				return;
			}

			int index = (int)startIndex;

			for (int i = startX; i <= endX && index + 3 <= stream.Strips[0].Length; i++)
			{
				stream.Strips[0][index++] = 0;
				stream.Strips[0][index++] = 0;
				stream.Strips[0][index++] = 0;
			}
		}

		void ClearRow32Bpp(int startX, int endX, int row)
		{
			PdfImageStream stream = actualImageStream as PdfImageStream;
			// Uses four bytes per pixel. A pixel is cleared only while all four bytes fit in the
			// strip.
			long startIndex = (long)width * 4 * row + 4L * startX;

			if (startIndex >= stream.Strips[0].Length)
			{
				return;
			}

			int index = (int)startIndex;

			for (int i = startX; i <= endX && index + 4 <= stream.Strips[0].Length; i++)
			{
				stream.Strips[0][index++] = 0;
				stream.Strips[0][index++] = 0;
				stream.Strips[0][index++] = 0;
				stream.Strips[0][index++] = 0;
			}
		}
	}
}
