/*
 * Records the compression kind, image size, rows per strip, strip buffers and bit fill order, and
 * derives the bytes per row from the width. The bit-reading and run-tracking fields below the
 * constants are not assigned here, so they begin at zero or null.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
	internal partial class TiffFaxDecoder
	{
		private int width;
		private int height;
		private int rowsPerStrip;
		/// <summary>
		/// The caller's list is stored by reference, so later changes to it are seen here.
		/// </summary>
		private List<byte []> strips;
		private int fillOrder;
		private int rowBytes;
		private byte [] bitOrderTable;
		private bool byteAlignRows;
		private const int parentUrl = 1;
		private const byte uriList = 0;
		private const byte versionCount = 1;
		private const byte sessionEnabled = 2;
		private const byte currentName = 3;
		private const byte lastKeywords = 4;
		private const byte captionAvailable = 5;
		private const byte pathToken = 6;
		private const byte nextGenerator = 7;
		private const byte rootContainer = 8;
		private const byte keywordsAvailable = 9;
		private const byte urlHandle = 10;
		private const byte containerInitialized = 11;
		private const byte generatorCount = 12;
		private int bitBuffer;
		private int bitCount;
		private int eolFound;
		private int [] runs;
		private int referenceRunsStart;
		private int currentRunsStart;
		private int rowPosition;
		private int runLength;
		private int rowRunsStart;
		private int runIndex;
		private int referenceRunIndex;
		private byte [] dataEnabled;
		private int rowCount;
		private TiffCompression compression;
		private int stripPosition;
		private int stripLength;
		private byte [] stripData;

		/// <summary>
		/// byteAlignRows starts false. The arguments are stored as given, with no range or null
		/// checks.
		/// </summary>
		internal TiffFaxDecoder(TiffCompression compressionType, int imageWidth, int imageHeight, int stripRowCount, List<byte []> stripBuffers, int bitFillOrder)
		{
			compression = compressionType;

			this.width = imageWidth;
			this.height = imageHeight;
			this.rowsPerStrip = stripRowCount;
			this.strips = stripBuffers;
			this.fillOrder = bitFillOrder;
			byteAlignRows = false;
			// Bytes per row, rounding up so a partial trailing byte still counts: imageWidth
			// 10 gives (10 + 7) / 8 = 2. This assumes imageWidth is a bit count per row; a
			// zero gives 0 and a negative value can give 0 or less.
			this.rowBytes = (imageWidth + 7) / 8;
		}
	}
}
