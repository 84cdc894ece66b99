/*
 * Gives a PDF image stream a constant opacity through its /SMask entry. Without a mask, it builds
 * an 8-bit DeviceGray mask of width × height bytes, all set to the alpha byte, and
 * Flate-compresses it. With a mask already present, it rewrites the decoded mask so that nonzero
 * samples take the alpha byte and zero samples stay zero, then recompresses it.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ImageSoftMask
	{
		#region CommandResolver
		public ImageSoftMask()
		{
		}
		#endregion

		#region Static Methods

		/// <summary>
		/// alpha becomes a byte by rounding: 0.5 gives 255 × 0.5 + 0.5 = 128, and 1.0 gives 255. A
		/// missing /Width or /Height reads as 0, which yields an empty mask.
		/// </summary>
		static internal void ApplyOpacity(PdfCosStream image, double alpha)
		{
			int width = image.GetInt("/Width", 0);
			int height = image.GetInt("/Height", 0);

			PdfCosStream sMask = image[PdfNames.SMask] as PdfCosStream;
			if (sMask == null)
			{
				PdfBlockStream smaskImage = new PdfBlockStream();

				for (int i = 0; i < (width * height); i++)
				{
					smaskImage.WriteByte((byte)((255.0 * alpha) + 0.5));
				}

				sMask = new PdfCosStream();
				sMask[PdfNames.Width] = new PdfCosNumber(width);
				sMask[PdfNames.Height] = new PdfCosNumber(height);
				sMask[PdfNames.BitsPerComponent] = new PdfCosNumber(8.0);
				sMask[PdfNames.Filter] = PdfNames.FlateDecode;
				sMask[PdfNames.Subtype] = PdfNames.Image;
				sMask[PdfNames.ColorSpace] = PdfNames.DeviceGray;

				sMask.InternalStream = Filter.Compress(smaskImage);
				sMask[PdfNames.Length] = new PdfCosNumber(sMask.Stream.Length);

				image[PdfNames.SMask] = sMask;
			}
			else
			{
				PdfStream internalStream = sMask.DecodedStream;

				byte tempColor = (byte)((255.0 * alpha) + 0.5);				
				for (int i = 0; i < internalStream.Length; i++)
				{
					if (internalStream.Peek() != 0)
					{
						internalStream.WriteByte(tempColor);
					}
					else
					{
						internalStream.WriteByte(0);
					}
				}

				sMask[PdfNames.Filter] = PdfNames.FlateDecode;
				// The samples are now raw and recompressed with Flate alone, so the old decode
				// parameters are cleared.
				sMask[PdfNames.DecodeParms] = null;
				sMask.InternalStream = Filter.Compress(internalStream);
				sMask[PdfNames.Length] = new PdfCosNumber(sMask.Stream.Length);
			}
		}
		#endregion
	}
}
