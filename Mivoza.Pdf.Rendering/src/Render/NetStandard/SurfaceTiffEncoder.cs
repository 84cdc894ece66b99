/*
 * Adapts a rendering surface to the TIFF encoder: the image size comes from the surface, and rows
 * per strip and the strip byte count are delegated to it. The surface also writes its own strips.
 * WriteImageDataAndOffsets writes the pixel data first, then seeks back to patch either the strip
 * offset and byte count tables or the single byte-count entry, and, when there is one, the
 * next-IFD pointer. It finally leaves the stream just after the data.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Imaging.Tiff;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard
{
	class SurfaceTiffEncoder : TiffEncoder
	{
		PdfRenderingSurface surface;

		internal SurfaceTiffEncoder(PdfRenderingSurface surface)
			: base(surface.PixelWidth, surface.PixelHeight, null)
		{
			this.surface = surface;
		}

		protected override int GetRowsPerStrip()
		{
			return surface.GetRowsPerStrip();
		}

		protected override int GetStripByteCounts()
		{
			return surface.GetStripByteCount();
		}

		protected void WriteRawData(Stream stream, int[] encodedBitmapSizes, int[] bitmapSizes)
		{
			surface.WriteStrips(stream, encodedBitmapSizes, bitmapSizes);
		}

		protected void WriteCompressedData(Stream stream, TiffCompression compression, int[] encodedBitmapSizes, int[] bitmapSizes)
		{
			surface.WriteCompressedStrips(stream, compression, encodedBitmapSizes, bitmapSizes);
		}

		protected override void WriteImageDataAndOffsets(BinaryWriter tw, TiffCompression tiffCompression, int stripOffsets, int offsetToStripByteCount, int offsetToNextIFD, int stripCount)
		{
			long startOffset;

			// Holds stripCount offsets followed by stripCount byte counts, four bytes each. The
			// surface fills the two arrays with each strip's start position and its written size.
			byte[] buffer = new byte[stripCount * 4 * 2];
			int[] encodedBitmapSizes = new int[stripCount];
			int[] bitmapSizes = new int[stripCount];
			startOffset = tw.BaseStream.Position;

			//Write image data
			if (tiffCompression != TiffCompression.None)
			{
				WriteCompressedData(tw.BaseStream, tiffCompression, encodedBitmapSizes, bitmapSizes);
			}
			else
			{
				WriteRawData(tw.BaseStream, encodedBitmapSizes, bitmapSizes);
			}

			// Total bytes the data took, used for the single-strip byte count. The position after
			// the data becomes the next IFD's offset and is where the stream is left at the end.
			long size = tw.BaseStream.Position - startOffset;
			startOffset = tw.BaseStream.Position;

			//Write image offsets
			if (stripCount > 1)
			{
				tw.Seek(stripOffsets, SeekOrigin.Begin);
				Buffer.BlockCopy(encodedBitmapSizes, 0, buffer, 0, stripCount * 4);
				Buffer.BlockCopy(bitmapSizes, 0, buffer, stripCount * 4, stripCount * 4);

				tw.Write(buffer);
			}
			else if (surface is PdfBlackWhiteRenderingSurface || tiffCompression != TiffCompression.None)
			{
				tw.Seek(offsetToStripByteCount, SeekOrigin.Begin);
				//Write size of the image data
				WriteIFDEntry(tw, 0x117, 4, (int)size);
			}

			//Write next IFD
			if (offsetToNextIFD > 0)
			{
				tw.Seek(offsetToNextIFD, SeekOrigin.Begin);
				tw.Write((int)startOffset);
			}

			tw.BaseStream.Seek((int)startOffset, SeekOrigin.Begin);
		}
	}
}
