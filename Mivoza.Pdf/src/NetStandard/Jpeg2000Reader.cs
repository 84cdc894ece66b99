/*
 * Reads JPEG 2000 codestreams through the Jpeg2k library into an interleaved byte image. ReadInfo
 * reports only the size and component count. Decode resizes the target image when needed and can
 * drop one extra trailing component for sRGB, CMYK and gray images. It then copies each pixel's
 * component samples side by side into the first strip and rewinds the output.
 */
using BitMiracle.Jpeg2k;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class Jpeg2000Reader
	{
		internal void ReadInfo(System.IO.Stream stream, out int width, out int height, out int components)
		{
			BitMiracle.Jpeg2k.LicenseManager.SetLicense("<license-key>", "licensing@vendor.example");
			using (BitMiracle.Jpeg2k.J2kImage j2kImage = new BitMiracle.Jpeg2k.J2kImage(stream))
			{
				BitMiracle.Jpeg2k.J2kDecodingOptions j2kDecodingOptions = new BitMiracle.Jpeg2k.J2kDecodingOptions();
				j2kDecodingOptions.UpsampleComponents = true;
				width = j2kImage.Width;
				height = j2kImage.Height;
				components = j2kImage.ComponentsInfo.Count;
			}
		}

		/// <summary>
		/// Starts from a 1×1 image stream, so the other overload resizes it whenever the dimensions
		/// differ or it is empty.
		/// </summary>
		internal global::Mivoza.Pdf.Core.PdfImageStream Decode(System.IO.Stream stream, bool dropExtraComponent, ref int width, ref int height)
		{
			global::Mivoza.Pdf.Core.PdfImageStream pdfImageStream = new global::Mivoza.Pdf.Core.PdfImageStream(1, 1);
			Decode(stream, pdfImageStream, dropExtraComponent, ref width, ref height);
			return pdfImageStream;
		}

		internal void Decode(System.IO.Stream stream, global::Mivoza.Pdf.Core.PdfImageStream output, bool dropExtraComponent, ref int width, ref int height)
		{
			BitMiracle.Jpeg2k.LicenseManager.SetLicense("<license-key>", "licensing@vendor.example");
			BitMiracle.Jpeg2k.J2kOpenOptions j2kOpenOptions = new BitMiracle.Jpeg2k.J2kOpenOptions();
			j2kOpenOptions.IgnoreColorInformation = true;
			using (BitMiracle.Jpeg2k.J2kImage j2kImage = new BitMiracle.Jpeg2k.J2kImage(stream, j2kOpenOptions))
			{
				BitMiracle.Jpeg2k.J2kDecodingOptions j2kDecodingOptions = new BitMiracle.Jpeg2k.J2kDecodingOptions();
				j2kDecodingOptions.UpsampleComponents = true;
				int componentCount = j2kImage.ComponentsInfo.Count;
				BitMiracle.Jpeg2k.J2kColorSpace colorSpace = j2kImage.ColorSpace;
				// With dropExtraComponent, one component beyond the colour space's usual count is
				// left out: four sRGB components become three, five CMYK become four, and two gray
				// become one.
				switch (colorSpace)
				{
				case BitMiracle.Jpeg2k.J2kColorSpace.Srgb:
					if (componentCount == 4 && dropExtraComponent)
					{
						componentCount = 3;
					}
					break;
				case BitMiracle.Jpeg2k.J2kColorSpace.Cmyk:
					if (componentCount == 5 && dropExtraComponent)
					{
						componentCount = 4;
					}
					break;
				case BitMiracle.Jpeg2k.J2kColorSpace.Gray:
					if (componentCount == 2 && dropExtraComponent)
					{
						componentCount = 1;
					}
					break;
				}
				// width and height are in-out. Matching values and a non-empty output reuse its
				// strips; otherwise both values are updated and new strips are allocated.
				if (width != j2kImage.Width || height != j2kImage.Height || output.Length == 0L)
				{
					width = j2kImage.Width;
					height = j2kImage.Height;
					// stripWidth is bytes per row, one per component, so 100 RGB pixels give 300.
					// Checked arithmetic throws OverflowException instead of wrapping.
					int stripWidth = checked(width * componentCount);
					checked((long)stripWidth * height).GetHashCode();
					global::Mivoza.Pdf.Core.PdfImageStream pdfImageStream = new global::Mivoza.Pdf.Core.PdfImageStream(stripWidth, height);
					output.SetStrips(stripWidth, height, pdfImageStream.Strips);
				}
				try
				{
					BitMiracle.Jpeg2k.J2kImageData j2kImageData = j2kImage.Decode(j2kDecodingOptions);
					BitMiracle.Jpeg2k.J2kPixels[] pixels = new BitMiracle.Jpeg2k.J2kPixels[componentCount];
					for (int i = 0; i < pixels.Length; i++)
					{
						pixels[i] = j2kImageData.Components[i].GetPixels();
					}
					int pixelCount = pixels[0].Count;
					byte[] strip = output.Strips[0];
					int position = 0;
					// Samples are truncated to bytes and written pixel by pixel: for RGB, pixel j
					// fills strip bytes 3j, 3j+1 and 3j+2.
					for (int j = 0; j < pixelCount; j++)
					{
						int component = 0;
						while (component < pixels.Length)
						{
							strip[position++] = (byte)pixels[component][j];
							component++;
						}
					}
				}
				catch
				{
					throw;
				}
				// Uses the file's full component count, not the possibly reduced one, when
				// deciding whether to extend the output length.
				long decodedLength = checked((long)width * height * j2kImage.ComponentsInfo.Count);
				if (output.Length < decodedLength)
				{
					output.SetLength(decodedLength);
				}
				// Rewound so callers read the image from its start.
				output.Position = 0L;
			}
		}
	}
	}
