/*
 * Decodes baseline and progressive JPEG data from a stream into 8-bit component samples.
 * BeginDecode reads markers up to the first scan header and then chooses one of two paths.
 * Progressive or non-interleaved images are decoded scan by scan into full-size planes, and
 * OutputPlanes turns them into samples. Baseline interleaved images are decoded lazily, one MCU
 * row at a time into band rows, as ReadSample or ReadPixel ask for data. Both paths share the
 * Huffman, bit and inverse transform routines and the read cursor readComponent, readX and readY.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.NetStandard
{
	internal class JpegDecoder
	{
		private bool progressive;

		/// <summary>
		/// True when the current scan covers every component. Only a non-progressive decode with
		/// this flag set uses the band-row path.
		/// </summary>
		private bool interleavedScan;

		/// <summary>
		/// MCU size in pixels: the largest sampling factors times 8, set in BeginDecode.
		/// </summary>
		private int mcuWidth;

		private int mcuHeight;

		/// <summary>
		/// Width and height rounded up to whole MCUs. The planes use paddedWidth as their row
		/// stride.
		/// </summary>
		private int paddedWidth;

		private int paddedHeight;

		/// <summary>
		/// Stays -1 until the Adobe segment sets it or BeginDecode chooses a value. A value of 0
		/// keeps samples as decoded; any other value triggers the three-channel conversion in
		/// DecodeBand and OutputPlanes.
		/// </summary>
		private int colorTransform;

		private bool hasJfifMarker;

		private bool hasAdobeMarker;

		/// <summary>
		/// Number of MCUs between restart markers; 0 disables restart handling.
		/// </summary>
		private int restartInterval;

		private int quantTableCount;

		private int dcTableCount;

		private int acTableCount;

		/// <summary>
		/// Read cursor shared by ReadSample, ReadPixel and PeekSample: the component, column and
		/// row of the next sample.
		/// </summary>
		private int readComponent;

		private int readX;

		private int readY;

		/// <summary>
		/// Row inside the current band. Once it reaches mcuHeight, the next read decodes a new
		/// band.
		/// </summary>
		private int bandRow;

		/// <summary>
		/// MCUs left before the next restart marker; ResetEntropyDecoder reloads it from
		/// restartInterval.
		/// </summary>
		private int restartsToGo;

		/// <summary>
		/// Value of the next expected restart marker, cycling from 208 through 215.
		/// </summary>
		private int expectedRestartMarker;

		/// <summary>
		/// Blocks remaining in a progressive end-of-band run. While it is positive,
		/// DecodeProgressiveBlock reads no Huffman symbol for the block.
		/// </summary>
		private int endOfBandRun;

		/// <summary>
		/// The current byte and the count of its unread bits, which ReadBit consumes most
		/// significant bit first.
		/// </summary>
		private int bitBuffer;

		private int bitsLeft;

		private Stream input;

		private bool isCmyk;

		private const int propStoreCount = 4017;

		private const int pathMap = 799;

		private const int dataEnabled = 3406;

		private const int managerCollection = 2276;

		private const int cancelList = 1567;

		private const int keywordsCache = 3784;

		private const int fontPosition = 5793;

		private const int windowEnabled = 2896;

		private const int valuesHeader = 91881;

		private const int urlCount = -22553;

		private const int variableHeader = -46802;

		private const int lastUserData = 116130;

		private const int nameToken = 256;

		/// <summary>
		/// The clamp table is filled on construction while this flag is zero; the flag belongs to
		/// each instance.
		/// </summary>
		private int clampTableReady;

		private int width;

		private int height;

		private int componentCount;

		/// <summary>
		/// Starts at 1; ReadExifOrientation replaces it when it finds an orientation tag.
		/// </summary>
		private int orientation;

		private JpegComponent[] components = new JpegComponent[4];

		/// <summary>
		/// Parameters of the current scan, filled by ReadScanHeader. previousAddress is the number
		/// of components in the scan, address flags which components take part, and outputMap and
		/// containerSet give each component's DC and AC table index. The remaining fields drive
		/// DecodeProgressiveBlock.
		/// </summary>
		private ContextEventArgs scan = new ContextEventArgs();

		private short[][] quantTables = new short[4][];

		/// <summary>
		/// Huffman tables by index; ReadHuffmanTables fills their address, previousAddress,
		/// outputMap and containerSet arrays.
		/// </summary>
		private BuilderAttribute[] dcTables = new BuilderAttribute[4];

		private BuilderAttribute[] acTables = new BuilderAttribute[4];

		/// <summary>
		/// Band-path buffers with room for 32 rows per component. Only mcuHeight rows are
		/// allocated, each paddedWidth long.
		/// </summary>
		private int[][][] bandRows = new int[4][][];

		/// <summary>
		/// Whole-image buffers, one per component, each paddedWidth by paddedHeight ints. They hold
		/// coefficients while scans accumulate and samples after OutputPlanes.
		/// </summary>
		private int[][] planes = new int[4][];

		/// <summary>
		/// Indexed as clampTable[256 + v] for v from -256 to 511. Negative values give 0 and values
		/// above 255 give 255, so v = 300 reads entry 556 and yields 255.
		/// </summary>
		private int[] clampTable = new int[768];

		/// <summary>
		/// Maps a coefficient's position in scan order to its row-major index in an 8 by 8 block.
		/// Quantization tables and coefficients are stored row-major through it.
		/// </summary>
		private static int[] zigZag = new int[64]
		{
			0,
			1,
			8,
			16,
			9,
			2,
			3,
			10,
			17,
			24,
			32,
			25,
			18,
			11,
			4,
			5,
			12,
			19,
			26,
			33,
			40,
			48,
			41,
			34,
			27,
			20,
			13,
			6,
			7,
			14,
			21,
			28,
			35,
			42,
			49,
			56,
			57,
			50,
			43,
			36,
			29,
			22,
			15,
			23,
			30,
			37,
			44,
			51,
			58,
			59,
			52,
			45,
			38,
			31,
			39,
			46,
			53,
			60,
			61,
			54,
			47,
			55,
			62,
			63
		};

		internal int Width => width;

		internal int Height => height;

		internal int ComponentCount => componentCount;

		internal int Orientation => orientation;

		internal bool HasAdobeMarker => hasAdobeMarker;

		/// <summary>
		/// Only prepares buffers and the clamp table; no bytes are read until BeginDecode.
		/// </summary>
		internal JpegDecoder(Stream stream)
		{
			input = stream;
			colorTransform = -1;
			this.progressive = (interleavedScan = false);
			width = (height = 0);
			orientation = 1;
			mcuWidth = (mcuHeight = 0);
			componentCount = 0;
			readComponent = 0;
			readX = (readY = (bandRow = 0));
			bandRows[0] = new int[32][];
			bandRows[1] = new int[32][];
			bandRows[2] = new int[32][];
			bandRows[3] = new int[32][];
			quantTables[0] = new short[64];
			quantTables[1] = new short[64];
			quantTables[2] = new short[64];
			quantTables[3] = new short[64];
			dcTables[0] = new BuilderAttribute();
			dcTables[1] = new BuilderAttribute();
			dcTables[2] = new BuilderAttribute();
			dcTables[3] = new BuilderAttribute();
			acTables[0] = new BuilderAttribute();
			acTables[1] = new BuilderAttribute();
			acTables[2] = new BuilderAttribute();
			acTables[3] = new BuilderAttribute();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 32; j++)
				{
					bandRows[i][j] = null;
				}
				planes[i] = null;
			}
			if (clampTableReady == 0)
			{
				for (int i = -256; i < 0; i++)
				{
					clampTable[256 + i] = 0;
				}
				for (int i = 0; i < 256; i++)
				{
					clampTable[256 + i] = i;
				}
				for (int i = 256; i < 512; i++)
				{
					clampTable[256 + i] = 255;
				}
				clampTableReady = 1;
			}
		}

		internal bool BeginDecode(bool cmyk, int imageHeight)
		{
			isCmyk = cmyk;
			this.progressive = (this.interleavedScan = false);
			width = (height = 0);
			componentCount = 0;
			quantTableCount = 0;
			dcTableCount = 0;
			acTableCount = 0;
			hasJfifMarker = false;
			hasAdobeMarker = false;
			restartInterval = 0;
			// ReadHeaders stops at the first scan header. On failure, the read cursor is moved to
			// the end so later reads return nothing.
			if (!ReadHeaders())
			{
				readY = height;
				return false;
			}
			// A non-negative imageHeight overrides the height read from the frame header.
			if (imageHeight >= 0)
			{
				height = imageHeight;
			}
			// A single component is treated as having sampling factors of 1, whatever its header
			// says.
			if (componentCount == 1)
			{
				components[0].HorizontalSampling = (components[0].VerticalSampling = 1);
			}
			mcuWidth = components[0].HorizontalSampling;
			mcuHeight = components[0].VerticalSampling;
			for (int i = 1; i < componentCount; i++)
			{
				if (components[i].HorizontalSampling > mcuWidth)
				{
					mcuWidth = components[i].HorizontalSampling;
				}
				if (components[i].VerticalSampling > mcuHeight)
				{
					mcuHeight = components[i].VerticalSampling;
				}
			}
			// For example, luma sampling of 2 by 2 with chroma at 1 by 1 gives a 16 by 16 pixel
			// MCU.
			mcuWidth *= 8;
			mcuHeight *= 8;
			// Without an Adobe segment, three components get the conversion unless no JFIF segment
			// was seen and the component ids are exactly 82, 71 and 66. Any other component count
			// gets no conversion.
			if (colorTransform == -1)
			{
				if (componentCount == 3)
				{
					colorTransform = ((hasJfifMarker || components[0].Id != 82 || components[1].Id != 71 || components[2].Id != 66) ? 1 : 0);
				}
				else
				{
					colorTransform = 0;
				}
			}
			if (this.progressive || !this.interleavedScan)
			{
				// For example, width 100 with a 16 pixel MCU pads to 112. The product check
				// refuses buffers whose element count would not fit in an int.
				paddedWidth = (width + mcuWidth - 1) / mcuWidth * mcuWidth;
				paddedHeight = (height + mcuHeight - 1) / mcuHeight * mcuHeight;
				if ((long)paddedWidth * paddedHeight > int.MaxValue)
				{
					return false;
				}
				for (int j = 0; j < componentCount; j++)
				{
					planes[j] = new int[paddedWidth * paddedHeight];
				}
				bool flag;
				// Each pass decodes one scan into the planes and then reads on to the next scan
				// header. The loop ends when ReadHeaders returns false, which includes reaching
				// the end-of-image marker.
				do
				{
					expectedRestartMarker = 208;
					ResetEntropyDecoder();
					DecodeScan();
					flag = ReadHeaders();
				}
				while (flag);
				// Only after every scan is in the planes are they dequantized and transformed into
				// samples.
				OutputPlanes();
				readComponent = 0;
				readX = 0;
				readY = 0;
			}
			else
			{
				paddedWidth = (width + mcuWidth - 1) / mcuWidth * mcuWidth;
				for (int j = 0; j < componentCount; j++)
				{
					for (int k = 0; k < mcuHeight; k++)
					{
						bandRows[j][k] = new int[paddedWidth];
					}
				}
				readComponent = 0;
				readX = 0;
				readY = 0;
				// Starting bandRow at mcuHeight marks the band as used up, so the first read
				// decodes the first band.
				bandRow = mcuHeight;
				expectedRestartMarker = 208;
				ResetEntropyDecoder();
			}
			return true;
		}

		internal void WritePixels(Stream stream, bool writeRgbStrip)
		{
			int num = ((componentCount == 3 && isCmyk) ? 4 : componentCount);
			// The strip path writes three bytes per pixel into the first strip of a
			// PdfImageStream, so here the stream must be a PdfImageStream. It either converts four
			// CMYK components through PdfColorUtility or copies the first three components.
			if (writeRgbStrip)
			{
				byte[] array2 = new byte[num];
				byte[] array3 = (stream as PdfImageStream).Strips[0];
				if (isCmyk)
				{
					double n = 0.0;
					double n2 = 0.0;
					double n3 = 0.0;
					double[] array4 = new double[4];
					byte b3 = 0;
					byte b2 = 0;
					byte b = 0;
					for (int i = 0; i < width * height; i++)
					{
						ReadPixel(array2, 0);
						array4[0] = (double)(int)array2[0] / 255.0;
						array4[1] = (double)(int)array2[1] / 255.0;
						array4[2] = (double)(int)array2[2] / 255.0;
						array4[3] = (double)(int)array2[3] / 255.0;
						PdfColorUtility.ConvertCmykToRgb(array4, 0, ref n, ref n2, ref n3);
						// Channel values in the range 0 to 1 are scaled back and rounded, so 0.5
						// becomes 128.
						b3 = (byte)(n * 255.0 + 0.5);
						b2 = (byte)(n2 * 255.0 + 0.5);
						b = (byte)(n3 * 255.0 + 0.5);
						array3[3 * i] = b3;
						array3[3 * i + 1] = b2;
						array3[3 * i + 2] = b;
					}
				}
				else
				{
					for (int i = 0; i < width * height; i++)
					{
						ReadPixel(array2, 0);
						array3[3 * i] = array2[0];
						array3[3 * i + 1] = array2[1];
						array3[3 * i + 2] = array2[2];
					}
				}
				return;
			}
			// Otherwise each image row is gathered into one buffer and written with a single Write
			// call.
			byte[] array5 = new byte[num * width];
			for (int j = 0; j < height; j++)
			{
				int num2 = 0;
				for (int k = 0; k < width; k++)
				{
					ReadPixel(array5, num2);
					num2 += num;
				}
				stream.Write(array5, 0, array5.Length);
			}
		}

		/// <summary>
		/// Drops the planes and band rows so their memory can be reclaimed.
		/// </summary>
		internal void ReleaseBuffers()
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 32; j++)
				{
					bandRows[i][j] = null;
				}
				planes[i] = null;
			}
		}

		/// <summary>
		/// Returns one component sample per call, walking components, then columns, then rows.
		/// Returns -1 once all rows have been read or when a band fails to decode.
		/// </summary>
		internal int ReadSample()
		{
			if (readY >= height)
			{
				return -1;
			}
			int result;
			if (progressive || !interleavedScan)
			{
				result = planes[readComponent][readY * paddedWidth + readX];
				if (++readComponent == componentCount)
				{
					readComponent = 0;
					if (++readX == width)
					{
						readX = 0;
						readY++;
					}
				}
			}
			else
			{
				// A new band is decoded only after the previous one has been fully read.
				if (bandRow >= mcuHeight)
				{
					if (!DecodeBand())
					{
						readY = height;
						return -1;
					}
					readComponent = 0;
					readX = 0;
					bandRow = 0;
				}
				result = bandRows[readComponent][bandRow][readX];
				if (++readComponent == componentCount)
				{
					readComponent = 0;
					if (++readX == width)
					{
						readX = 0;
						readY++;
						bandRow++;
						if (readY == height)
						{
							// After the last row, the end-of-image marker is consumed; its result
							// is not checked.
							ReadEndOfImage();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Walks the image like ReadSample, but writes every component of one pixel into buffer at
		/// offset and advances by one pixel. Past the end it leaves buffer unchanged.
		/// </summary>
		internal void ReadPixel(byte[] buffer, int offset)
		{
			if (readY >= height)
			{
				return;
			}
			if (this.progressive || !this.interleavedScan)
			{
				for (int i = 0; i < componentCount; i++)
				{
					buffer[i + offset] = (byte)planes[i][readY * paddedWidth + readX];
				}
				readComponent = 0;
				if (++readX == width)
				{
					readX = 0;
					readY++;
				}
				return;
			}
			if (bandRow >= mcuHeight)
			{
				if (!DecodeBand())
				{
					readY = height;
					return;
				}
				readComponent = 0;
				readX = 0;
				bandRow = 0;
			}
			for (int i = 0; i < componentCount; i++)
			{
				buffer[i + offset] = (byte)bandRows[i][bandRow][readX];
			}
			readComponent = 0;
			if (++readX == width)
			{
				readX = 0;
				readY++;
				bandRow++;
				if (readY == height)
				{
					ReadEndOfImage();
				}
			}
		}

		private int PeekSample()
		{
			if (readY >= height)
			{
				return -1;
			}
			if (progressive || !interleavedScan)
			{
				return planes[readComponent][readY * paddedWidth + readX];
			}
			if (bandRow >= mcuHeight)
			{
				if (!DecodeBand())
				{
					readY = height;
					return -1;
				}
				readComponent = 0;
				readX = 0;
				bandRow = 0;
			}
			return bandRows[readComponent][bandRow][readX];
		}

		/// <summary>
		/// Called at the start of each scan and after every restart marker. It clears the bit
		/// buffer so decoding restarts on a byte boundary, reloads the restart counter, and zeroes
		/// the DC predictors and the end-of-band run.
		/// </summary>
		private void ResetEntropyDecoder()
		{
			bitsLeft = 0;
			restartsToGo = restartInterval;
			for (int i = 0; i < componentCount; i++)
			{
				components[i].DcPredictor = 0;
			}
			endOfBandRun = 0;
		}

		/// <summary>
		/// Decodes one row of MCUs across the image into bandRows, upsampling each component to
		/// full resolution and converting colour per MCU. Returns false if a restart marker is
		/// missing or a block fails to decode.
		/// </summary>
		private bool DecodeBand()
		{
			int[] array = new int[64];
			int[] array2 = new int[64];
			for (int i = 0; i < width; i += mcuWidth)
			{
				if (restartInterval > 0 && restartsToGo == 0)
				{
					// Any marker other than the expected one ends the band with failure.
					if (ReadMarker() != expectedRestartMarker)
					{
						return false;
					}
					if (++expectedRestartMarker == 216)
					{
						expectedRestartMarker = 208;
					}
					ResetEntropyDecoder();
				}
				for (int j = 0; j < componentCount; j++)
				{
					int num = components[j].HorizontalSampling;
					int num2 = components[j].VerticalSampling;
					// num3 by num4 is the pixel area that one 8 by 8 block of this component
					// covers. num5 and num6 are how many output pixels each sample repeats across
					// and down. For example, sampling 1 in a 16 pixel MCU gives 16 and 2.
					int num3 = mcuWidth / num;
					int num4 = mcuHeight / num2;
					int num5 = num3 / 8;
					int num6 = num4 / 8;
					for (int i2 = 0; i2 < mcuHeight; i2 += num4)
					{
						for (int j2 = 0; j2 < mcuWidth; j2 += num3)
						{
							if (!DecodeBaselineBlock(dcTables[scan.outputMap[j]], acTables[scan.containerSet[j]], ref components[j].DcPredictor, array))
							{
								return false;
							}
							InverseDct(quantTables[components[j].QuantTableIndex], array, array2);
							// Full-resolution blocks are copied row by row.
							if (num5 == 1 && num6 == 1)
							{
								for (int k = 0; k < 8; k++)
								{
									int[] array3 = bandRows[j][i2 + k];
									int num7 = i + j2;
									int num8 = k * 8;
									array3[num7] = array2[num8];
									array3[num7 + 1] = array2[num8 + 1];
									array3[num7 + 2] = array2[num8 + 2];
									array3[num7 + 3] = array2[num8 + 3];
									array3[num7 + 4] = array2[num8 + 4];
									array3[num7 + 5] = array2[num8 + 5];
									array3[num7 + 6] = array2[num8 + 6];
									array3[num7 + 7] = array2[num8 + 7];
								}
								continue;
							}
							// Half-resolution blocks write each sample into a 2 by 2 square.
							// Source row k/2 starts at k*4, so k = 2 reads from index 8.
							if (num5 == 2 && num6 == 2)
							{
								for (int k = 0; k < 16; k += 2)
								{
									int[] pixels = bandRows[j][i2 + k];
									int[] pixels2 = bandRows[j][i2 + k + 1];
									int num8 = i + j2;
									pixels[num8] = (pixels[num8 + 1] = (pixels2[num8] = (pixels2[num8 + 1] = array2[k * 4])));
									int num9 = i + j2 + 2;
									pixels[num9] = (pixels[num9 + 1] = (pixels2[num9] = (pixels2[num9 + 1] = array2[k * 4 + 1])));
									int num10 = i + j2 + 4;
									pixels[num10] = (pixels[num10 + 1] = (pixels2[num10] = (pixels2[num10 + 1] = array2[k * 4 + 2])));
									int num11 = i + j2 + 6;
									pixels[num11] = (pixels[num11 + 1] = (pixels2[num11] = (pixels2[num11 + 1] = array2[k * 4 + 3])));
									int num12 = i + j2 + 8;
									pixels[num12] = (pixels[num12 + 1] = (pixels2[num12] = (pixels2[num12 + 1] = array2[k * 4 + 4])));
									int num13 = i + j2 + 10;
									pixels[num13] = (pixels[num13 + 1] = (pixels2[num13] = (pixels2[num13 + 1] = array2[k * 4 + 5])));
									int num14 = i + j2 + 12;
									pixels[num14] = (pixels[num14 + 1] = (pixels2[num14] = (pixels2[num14 + 1] = array2[k * 4 + 6])));
									int num15 = i + j2 + 14;
									pixels[num15] = (pixels[num15 + 1] = (pixels2[num15] = (pixels2[num15 + 1] = array2[k * 4 + 7])));
								}
								continue;
							}
							// Any other pair of factors uses the general loop, which repeats each
							// sample num5 times across and num6 times down.
							int num16 = 0;
							int rowOffset = 0;
							for (int row = 0; row < 8; row++)
							{
								int colOffset = 0;
								for (int col = 0; col < 8; col++)
								{
									for (int row2 = 0; row2 < num6; row2++)
									{
										for (int col2 = 0; col2 < num5; col2++)
										{
											bandRows[j][i2 + rowOffset + row2][i + j2 + colOffset + col2] = array2[num16];
										}
									}
									num16++;
									colOffset += num5;
								}
								rowOffset += num6;
							}
						}
					}
				}
				restartsToGo--;
				// The conversion runs on the finished MCU in fixed point: each term is scaled by
				// 65536, adding 32768 rounds, and the shift by 16 scales back. The second and
				// third components are centred by subtracting 128, so a pixel of 128, 128, 128
				// gives (128<<16 + 32768)>>16 = 128 in every channel.
				if (colorTransform == 0)
				{
					continue;
				}
				if (componentCount == 3)
				{
					for (int j = 0; j < mcuHeight; j++)
					{
						for (int k = 0; k < mcuWidth; k++)
						{
							int num17 = bandRows[0][j][i + k];
							int num18 = bandRows[1][j][i + k] - 128;
							int num19 = bandRows[2][j][i + k] - 128;
							int num20 = (num17 << 16) + 91881 * num19 + 32768 >> 16;
							bandRows[0][j][i + k] = clampTable[256 + num20];
							int num21 = (num17 << 16) + -22553 * num18 + -46802 * num19 + 32768 >> 16;
							bandRows[1][j][i + k] = clampTable[256 + num21];
							int num22 = (num17 << 16) + 116130 * num18 + 32768 >> 16;
							bandRows[2][j][i + k] = clampTable[256 + num22];
						}
					}
				}
				else
				{
					// With four components, the first three are converted and then inverted as 255
					// minus the value, and the fourth is left as decoded. Other component counts
					// are not converted.
					if (componentCount != 4)
					{
						continue;
					}
					for (int j = 0; j < mcuHeight; j++)
					{
						for (int k = 0; k < mcuWidth; k++)
						{
							int num23 = bandRows[0][j][i + k];
							int num24 = bandRows[1][j][i + k] - 128;
							int num25 = bandRows[2][j][i + k] - 128;
							int num26 = (num23 << 16) + 91881 * num25 + 32768 >> 16;
							bandRows[0][j][i + k] = 255 - clampTable[256 + num26];
							int num27 = (num23 << 16) + -22553 * num24 + -46802 * num25 + 32768 >> 16;
							bandRows[1][j][i + k] = 255 - clampTable[256 + num27];
							int num28 = (num23 << 16) + 116130 * num24 + 32768 >> 16;
							bandRows[2][j][i + k] = 255 - clampTable[256 + num28];
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Decodes one scan into the planes. Each block is read out of its plane, passed through
		/// the block decoder and written back, so progressive scans add to what earlier scans left.
		/// A scan with one component walks that component's own block grid; otherwise whole MCUs
		/// are walked. A bad restart marker or a block failure returns early with the rest of the
		/// scan undecoded.
		/// </summary>
		private void DecodeScan()
		{
			int[] array = new int[64];
			int num;
			int num2;
			if (scan.previousAddress == 1)
			{
				num = 0;
				while (num < componentCount && !scan.address[num])
				{
					num++;
				}
				// For a single-component scan, the step is one block of that component, so a
				// component sampled at 1 in a 16 by 16 MCU steps 16 pixels.
				num2 = mcuWidth / components[num].HorizontalSampling;
				num = mcuHeight / components[num].VerticalSampling;
			}
			else
			{
				num2 = mcuWidth;
				num = mcuHeight;
			}
			for (int i = 0; i < height; i += num)
			{
				for (int j = 0; j < width; j += num2)
				{
					if (restartInterval > 0 && restartsToGo == 0)
					{
						if (ReadMarker() != expectedRestartMarker)
						{
							return;
						}
						if (++expectedRestartMarker == 216)
						{
							expectedRestartMarker = 208;
						}
						ResetEntropyDecoder();
					}
					for (int k = 0; k < componentCount; k++)
					{
						if (!scan.address[k])
						{
							continue;
						}
						int num3 = components[k].HorizontalSampling;
						int num4 = components[k].VerticalSampling;
						int num5 = mcuWidth / num3;
						int num6 = mcuHeight / num4;
						int num7 = num6 / 8;
						for (int l = 0; l < num; l += num6)
						{
							for (int m = 0; m < num2; m += num5)
							{
								int[] array2 = planes[k];
								// A block's 64 values occupy 8 consecutive columns and 8 rows
								// spaced num7 rows apart, the same layout OutputPlanes reads back.
								int num8 = (i + l) * paddedWidth + j + m;
								for (int n = 0; n < 8; n++)
								{
									array[n * 8] = array2[num8];
									array[n * 8 + 1] = array2[num8 + 1];
									array[n * 8 + 2] = array2[num8 + 2];
									array[n * 8 + 3] = array2[num8 + 3];
									array[n * 8 + 4] = array2[num8 + 4];
									array[n * 8 + 5] = array2[num8 + 5];
									array[n * 8 + 6] = array2[num8 + 6];
									array[n * 8 + 7] = array2[num8 + 7];
									num8 += paddedWidth * num7;
								}
								if (progressive)
								{
									if (!DecodeProgressiveBlock(dcTables[scan.outputMap[k]], acTables[scan.containerSet[k]], ref components[k].DcPredictor, array))
									{
										return;
									}
								}
								else if (!DecodeBaselineBlock(dcTables[scan.outputMap[k]], acTables[scan.containerSet[k]], ref components[k].DcPredictor, array))
								{
									return;
								}
								array2 = planes[k];
								num8 = (i + l) * paddedWidth + j + m;
								for (int n = 0; n < 8; n++)
								{
									array2[num8] = array[n * 8];
									array2[num8 + 1] = array[n * 8 + 1];
									array2[num8 + 2] = array[n * 8 + 2];
									array2[num8 + 3] = array[n * 8 + 3];
									array2[num8 + 4] = array[n * 8 + 4];
									array2[num8 + 5] = array[n * 8 + 5];
									array2[num8 + 6] = array[n * 8 + 6];
									array2[num8 + 7] = array[n * 8 + 7];
									num8 += paddedWidth * num7;
								}
							}
						}
					}
					restartsToGo--;
				}
			}
		}

		/// <summary>
		/// Decodes one baseline block into coefficients in row-major order. It adds a DC difference
		/// to the running predictor, then reads run/size coded AC values. Returns false when a
		/// symbol or value cannot be read, which is signalled by 9999.
		/// </summary>
		private bool DecodeBaselineBlock(BuilderAttribute dcTable, BuilderAttribute acTable, ref int dcPredictor, int[] coefficients)
		{
			int num = DecodeHuffman(dcTable);
			if (num == 9999)
			{
				return false;
			}
			int num2 = ((num > 0) ? ReceiveExtend(num) : 0);
			if (num2 == 9999)
			{
				return false;
			}
			coefficients[0] = (dcPredictor += num2);
			for (int i = 1; i < 64; i++)
			{
				coefficients[i] = 0;
			}
			for (int i = 1; i < 64; )
			{
				int num3 = 0;
				int num4;
				// Symbol 240 stands for a run of 16 zeros. Up to three such runs are collected
				// before the next symbol is handled.
				for (num4 = DecodeHuffman(acTable); num4 == 240 && num3 < 48; num4 = DecodeHuffman(acTable))
				{
					num3 += 16;
				}
				if (num4 == 9999)
				{
					return false;
				}
				// Symbol 0 ends the block, leaving the remaining coefficients at zero.
				if (num4 == 0)
				{
					break;
				}
				// The high nibble is the zero run and the low nibble the bit size, so 0x32 skips 3
				// zeros and then reads a 2-bit value.
				num3 += (num4 >> 4) & 0xF;
				num = num4 & 0xF;
				num2 = ReceiveExtend(num);
				if (num2 == 9999)
				{
					return false;
				}
				i += num3;
				// Positions at or past 64 are dropped rather than written.
				if (i < 64)
				{
					int num5 = zigZag[i++];
					coefficients[num5] = num2;
				}
			}
			return true;
		}

		/// <summary>
		/// Adds one progressive scan's contribution to a block's coefficients. scan.variableEnabled
		/// is the first zig-zag position and scan.parentContainer the last. A start of 0 handles
		/// the DC coefficient: a Huffman-coded difference when scan.idHandle is 0, a single raw bit
		/// otherwise, either way shifted left by scan.parentWindow.
		/// </summary>
		private bool DecodeProgressiveBlock(BuilderAttribute dcTable, BuilderAttribute acTable, ref int dcPredictor, int[] coefficients)
		{
			int num = scan.variableEnabled;
			if (num == 0)
			{
				if (scan.idHandle == 0)
				{
					int num2 = DecodeHuffman(dcTable);
					if (num2 == 9999)
					{
						return false;
					}
					int num3 = ((num2 > 0) ? ReceiveExtend(num2) : 0);
					if (num3 == 9999)
					{
						return false;
					}
					coefficients[0] += (dcPredictor += num3) << scan.parentWindow;
				}
				else
				{
					int num2 = ReadBit();
					if (num2 == 9999)
					{
						return false;
					}
					coefficients[0] += num2 << scan.parentWindow;
				}
				num++;
			}
			// A scan ending at position 0 carries no AC data.
			if (scan.parentContainer == 0)
			{
				return true;
			}
			// Inside an end-of-band run no symbol is read. Each coefficient in range that is
			// already non-zero takes one correction bit, and a set bit moves it one step of
			// 1<<parentWindow away from zero.
			if (endOfBandRun > 0)
			{
				while (num <= scan.parentContainer)
				{
					int num4 = zigZag[num++];
					if (coefficients[num4] != 0)
					{
						int num5 = ReadBit();
						if (num5 == -1)
						{
							return false;
						}
						if (num5 != 0)
						{
							coefficients[num4] += (coefficients[num4] > 0 ? 1 : -1) << scan.parentWindow;
						}
					}
				}
				endOfBandRun--;
			}
			else
			{
				while (num <= scan.parentContainer)
				{
					int num6 = DecodeHuffman(acTable);
					if (num6 == 9999)
					{
						return false;
					}
					int num5;
					// Symbol 240 passes 16 zero positions, reading correction bits for the
					// non-zero coefficients met on the way.
					if (num6 == 240)
					{
						for (int i = 0; i < 16; )
						{
							int num4 = zigZag[num++ % zigZag.Length];
							if (coefficients[num4] == 0)
							{
								i++;
								continue;
							}
							num5 = ReadBit();
							if (num5 == -1)
							{
								return false;
							}
							if (num5 != 0)
							{
								coefficients[num4] += (coefficients[num4] > 0 ? 1 : -1) << scan.parentWindow;
							}
						}
					}
					else
					{
						int num4;
						int i;
						// A zero low nibble starts an end-of-band run of 2^r blocks plus r extra
						// bits, where r is the high nibble. For example, r = 2 with bits 10 gives
						// 6 blocks, this one included, so 5 remain afterwards.
						if ((num6 & 0xF) == 0)
						{
							num4 = num6 >> 4;
							endOfBandRun = 0;
							for (i = 0; i < num4; i++)
							{
								num5 = ReadBit();
								if (num5 == -1)
								{
									return false;
								}
								endOfBandRun = (endOfBandRun << 1) | num5;
							}
							endOfBandRun += 1 << num4;
							while (num <= scan.parentContainer)
							{
								num4 = zigZag[num++];
								if (coefficients[num4] != 0)
								{
									num5 = ReadBit();
									if (num5 == -1)
									{
										return false;
									}
									if (num5 != 0)
									{
										coefficients[num4] += (coefficients[num4] > 0 ? 1 : -1) << scan.parentWindow;
									}
								}
							}
							endOfBandRun--;
							continue;
						}
						// Otherwise the high nibble counts zero positions to pass and the low
						// nibble sizes the new value. Non-zero coefficients met on the way get
						// correction bits. The new value, shifted by parentWindow, lands on the
						// next zero position after the counted ones.
						int num7 = (num6 >> 4) & 0xF;
						num6 &= 0xF;
						int num8 = ReceiveExtend(num6);
						if (num8 == 9999)
						{
							return false;
						}
						i = 0;
						do
						{
							num4 = zigZag[num++ % zigZag.Length];
							while (coefficients[num4] != 0)
							{
								num5 = ReadBit();
								if (num5 == -1)
								{
									return false;
								}
								if (num5 != 0)
								{
									coefficients[num4] += (coefficients[num4] > 0 ? 1 : -1) << scan.parentWindow;
								}
								num4 = zigZag[num++ % zigZag.Length];
							}
							i++;
						}
						while (i <= num7);
						coefficients[num4] = num8 << scan.parentWindow;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Turns the coefficient planes into samples. Each block is dequantized, inverse
		/// transformed and written back at full resolution, using the same three upsampling cases
		/// as DecodeBand; the colour conversion then runs per MCU. Samples are masked to 8 bits.
		/// </summary>
		private void OutputPlanes()
		{
			int[] array = new int[64];
			int[] array2 = new int[64];
			for (int i = 0; i < paddedHeight; i += mcuHeight)
			{
				for (int j = 0; j < paddedWidth; j += mcuWidth)
				{
					for (int k = 0; k < componentCount; k++)
					{
						short[] table = quantTables[components[k].QuantTableIndex];
						int bits = components[k].HorizontalSampling;
						int num = components[k].VerticalSampling;
						int num2 = mcuWidth / bits;
						int num3 = mcuHeight / num;
						int num4 = num2 / 8;
						int num5 = num3 / 8;
						for (int l = 0; l < mcuHeight; l += num3)
						{
							for (int m = 0; m < mcuWidth; m += num2)
							{
								int[] array3 = planes[k];
								int num6 = (i + l) * paddedWidth + j + m;
								for (int n = 0; n < 8; n++)
								{
									array[n * 8] = array3[num6];
									array[n * 8 + 1] = array3[num6 + 1];
									array[n * 8 + 2] = array3[num6 + 2];
									array[n * 8 + 3] = array3[num6 + 3];
									array[n * 8 + 4] = array3[num6 + 4];
									array[n * 8 + 5] = array3[num6 + 5];
									array[n * 8 + 6] = array3[num6 + 6];
									array[n * 8 + 7] = array3[num6 + 7];
									num6 += paddedWidth * num5;
								}
								InverseDct(table, array, array2);
								array3 = planes[k];
								num6 = (i + l) * paddedWidth + j + m;
								if (num4 == 1 && num5 == 1)
								{
									for (int n = 0; n < 8; n++)
									{
										array3[num6] = (array2[n * 8] & 0xFF);
										array3[num6 + 1] = (array2[n * 8 + 1] & 0xFF);
										array3[num6 + 2] = (array2[n * 8 + 2] & 0xFF);
										array3[num6 + 3] = (array2[n * 8 + 3] & 0xFF);
										array3[num6 + 4] = (array2[n * 8 + 4] & 0xFF);
										array3[num6 + 5] = (array2[n * 8 + 5] & 0xFF);
										array3[num6 + 6] = (array2[n * 8 + 6] & 0xFF);
										array3[num6 + 7] = (array2[n * 8 + 7] & 0xFF);
										num6 += paddedWidth;
									}
									continue;
								}
								if (num4 == 2 && num5 == 2)
								{
									// num7 tracks the second row of each pair of output rows.
									int num7 = num6 + paddedWidth;
									for (int n = 0; n < 16; n += 2)
									{
										array3[num6] = (array3[num6 + 1] = (array3[num7] = (array3[num7 + 1] = array2[n * 4] & 0xFF)));
										array3[num6 + 2] = (array3[num6 + 3] = (array3[num7 + 2] = (array3[num7 + 3] = array2[n * 4 + 1] & 0xFF)));
										array3[num6 + 4] = (array3[num6 + 5] = (array3[num7 + 4] = (array3[num7 + 5] = array2[n * 4 + 2] & 0xFF)));
										array3[num6 + 6] = (array3[num6 + 7] = (array3[num7 + 6] = (array3[num7 + 7] = array2[n * 4 + 3] & 0xFF)));
										array3[num6 + 8] = (array3[num6 + 9] = (array3[num7 + 8] = (array3[num7 + 9] = array2[n * 4 + 4] & 0xFF)));
										array3[num6 + 10] = (array3[num6 + 11] = (array3[num7 + 10] = (array3[num7 + 11] = array2[n * 4 + 5] & 0xFF)));
										array3[num6 + 12] = (array3[num6 + 13] = (array3[num7 + 12] = (array3[num7 + 13] = array2[n * 4 + 6] & 0xFF)));
										array3[num6 + 14] = (array3[num6 + 15] = (array3[num7 + 14] = (array3[num7 + 15] = array2[n * 4 + 7] & 0xFF)));
										num6 += paddedWidth * 2;
										num7 += paddedWidth * 2;
									}
									continue;
								}
								int num10 = 0;
								for (int row = 0; row < 8; row++)
								{
									int num11 = 0;
									for (int col = 0; col < 8; col++)
									{
										int num12 = num6 + num11;
										for (int o = 0; o < num5; o++)
										{
											for (int p = 0; p < num4; p++)
											{
												array3[num12 + p] = (array2[num10] & 0xFF);
											}
											num12 += paddedWidth;
										}
										num10++;
										num11 += num4;
									}
									num6 += paddedWidth * num5;
								}
							}
						}
					}
					// Applies the same fixed-point conversion as DecodeBand to the first three
					// planes of this MCU.
					if (colorTransform == 0)
					{
						continue;
					}
					if (componentCount == 3)
					{
						for (int l = 0; l < mcuHeight; l++)
						{
							int[] array4 = planes[0];
							int num13 = (i + l) * paddedWidth + j;
							int[] array5 = planes[1];
							int num14 = (i + l) * paddedWidth + j;
							int[] array6 = planes[2];
							int num15 = (i + l) * paddedWidth + j;
							for (int m = 0; m < mcuWidth; m++)
							{
								int num16 = array4[num13];
								int num17 = array5[num14] - 128;
								int num18 = array6[num15] - 128;
								int num19 = (num16 << 16) + 91881 * num18 + 32768 >> 16;
								array4[num13++] = clampTable[256 + num19];
								int num20 = (num16 << 16) + -22553 * num17 + -46802 * num18 + 32768 >> 16;
								array5[num14++] = clampTable[256 + num20];
								int num21 = (num16 << 16) + 116130 * num17 + 32768 >> 16;
								array6[num15++] = clampTable[256 + num21];
							}
						}
					}
					else
					{
						if (componentCount != 4)
						{
							continue;
						}
						for (int l = 0; l < mcuHeight; l++)
						{
							int[] array7 = planes[0];
							int num22 = (i + l) * paddedWidth + j;
							int[] array8 = planes[1];
							int num23 = (i + l) * paddedWidth + j;
							int[] array9 = planes[2];
							int num24 = (i + l) * paddedWidth + j;
							for (int m = 0; m < mcuWidth; m++)
							{
								int num25 = array7[num22];
								int num26 = array8[num23] - 128;
								int num27 = array9[num24] - 128;
								int num28 = (num25 << 16) + 91881 * num27 + 32768 >> 16;
								array7[num22++] = 255 - clampTable[256 + num28];
								int num29 = (num25 << 16) + -22553 * num26 + -46802 * num27 + 32768 >> 16;
								array8[num23++] = 255 - clampTable[256 + num29];
								int num30 = (num25 << 16) + 116130 * num26 + 32768 >> 16;
								array9[num24++] = 255 - clampTable[256 + num30];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Dequantizes in place, then runs a fixed-point separable 8-point transform over rows and
		/// then columns, and finally writes level-shifted, clamped samples. A row or column whose
		/// other seven terms are all zero takes a shortcut that spreads the scaled first value over
		/// all eight entries.
		/// </summary>
		private void InverseDct(short[] quantTable, int[] coefficients, int[] samples)
		{
			for (int i = 0; i < 64; i++)
			{
				coefficients[i] *= quantTable[i];
			}
			for (int i = 0; i < 64; i += 8)
			{
				if (coefficients[i + 1] == 0 && coefficients[i + 2] == 0 && coefficients[i + 3] == 0 && coefficients[i + 4] == 0 && coefficients[i + 5] == 0 && coefficients[i + 6] == 0 && coefficients[i + 7] == 0)
				{
					int num = (5793 * coefficients[i] + 512) >> 10;
					coefficients[i] = num;
					coefficients[i + 1] = num;
					coefficients[i + 2] = num;
					coefficients[i + 3] = num;
					coefficients[i + 4] = num;
					coefficients[i + 5] = num;
					coefficients[i + 6] = num;
					coefficients[i + 7] = num;
					continue;
				}
				int num2 = (5793 * coefficients[i] + 128) >> 8;
				int num3 = (5793 * coefficients[i + 4] + 128) >> 8;
				int num4 = coefficients[i + 2];
				int num5 = coefficients[i + 6];
				int num6 = (2896 * (coefficients[i + 1] - coefficients[i + 7]) + 128) >> 8;
				int num7 = (2896 * (coefficients[i + 1] + coefficients[i + 7]) + 128) >> 8;
				int num8 = coefficients[i + 3] << 4;
				int num9 = coefficients[i + 5] << 4;
				int num10 = (num2 - num3 + 1) >> 1;
				num2 = (num2 + num3 + 1) >> 1;
				num3 = num10;
				num10 = (num4 * 3784 + num5 * 1567 + 128) >> 8;
				num4 = (num4 * 1567 - num5 * 3784 + 128) >> 8;
				num5 = num10;
				num10 = (num6 - num9 + 1) >> 1;
				num6 = (num6 + num9 + 1) >> 1;
				num9 = num10;
				num10 = (num7 + num8 + 1) >> 1;
				num8 = (num7 - num8 + 1) >> 1;
				num7 = num10;
				num10 = (num2 - num5 + 1) >> 1;
				num2 = (num2 + num5 + 1) >> 1;
				num5 = num10;
				num10 = (num3 - num4 + 1) >> 1;
				num3 = (num3 + num4 + 1) >> 1;
				num4 = num10;
				num10 = (num6 * 2276 + num7 * 3406 + 2048) >> 12;
				num6 = (num6 * 3406 - num7 * 2276 + 2048) >> 12;
				num7 = num10;
				num10 = (num8 * 799 + num9 * 4017 + 2048) >> 12;
				num8 = (num8 * 4017 - num9 * 799 + 2048) >> 12;
				num9 = num10;
				coefficients[i] = num2 + num7;
				coefficients[i + 7] = num2 - num7;
				coefficients[i + 1] = num3 + num9;
				coefficients[i + 6] = num3 - num9;
				coefficients[i + 2] = num4 + num8;
				coefficients[i + 5] = num4 - num8;
				coefficients[i + 3] = num5 + num6;
				coefficients[i + 4] = num5 - num6;
			}
			// Column pass over the row results, using larger rounding shifts than the row pass.
			for (int i = 0; i < 8; i++)
			{
				if (coefficients[i + 8] == 0 && coefficients[i + 16] == 0 && coefficients[i + 24] == 0 && coefficients[i + 32] == 0 && coefficients[i + 40] == 0 && coefficients[i + 48] == 0 && coefficients[i + 56] == 0)
				{
					int num = (5793 * coefficients[i] + 8192) >> 14;
					coefficients[i] = num;
					coefficients[i + 8] = num;
					coefficients[i + 16] = num;
					coefficients[i + 24] = num;
					coefficients[i + 32] = num;
					coefficients[i + 40] = num;
					coefficients[i + 48] = num;
					coefficients[i + 56] = num;
					continue;
				}
				int num2 = (5793 * coefficients[i] + 2048) >> 12;
				int num3 = (5793 * coefficients[i + 32] + 2048) >> 12;
				int num4 = coefficients[i + 16];
				int num5 = coefficients[i + 48];
				int num6 = (2896 * (coefficients[i + 8] - coefficients[i + 56]) + 2048) >> 12;
				int num7 = (2896 * (coefficients[i + 8] + coefficients[i + 56]) + 2048) >> 12;
				int num8 = coefficients[i + 24];
				int num9 = coefficients[i + 40];
				int num10 = (num2 - num3 + 1) >> 1;
				num2 = (num2 + num3 + 1) >> 1;
				num3 = num10;
				num10 = (num4 * 3784 + num5 * 1567 + 2048) >> 12;
				num4 = (num4 * 1567 - num5 * 3784 + 2048) >> 12;
				num5 = num10;
				num10 = (num6 - num9 + 1) >> 1;
				num6 = (num6 + num9 + 1) >> 1;
				num9 = num10;
				num10 = (num7 + num8 + 1) >> 1;
				num8 = (num7 - num8 + 1) >> 1;
				num7 = num10;
				num10 = (num2 - num5 + 1) >> 1;
				num2 = (num2 + num5 + 1) >> 1;
				num5 = num10;
				num10 = (num3 - num4 + 1) >> 1;
				num3 = (num3 + num4 + 1) >> 1;
				num4 = num10;
				num10 = (num6 * 2276 + num7 * 3406 + 2048) >> 12;
				num6 = (num6 * 3406 - num7 * 2276 + 2048) >> 12;
				num7 = num10;
				num10 = (num8 * 799 + num9 * 4017 + 2048) >> 12;
				num8 = (num8 * 4017 - num9 * 799 + 2048) >> 12;
				num9 = num10;
				coefficients[i] = num2 + num7;
				coefficients[i + 56] = num2 - num7;
				coefficients[i + 8] = num3 + num9;
				coefficients[i + 48] = num3 - num9;
				coefficients[i + 16] = num4 + num8;
				coefficients[i + 40] = num4 - num8;
				coefficients[i + 24] = num5 + num6;
				coefficients[i + 32] = num5 - num6;
			}
			for (int i = 0; i < 64; i++)
			{
				// (c + 8) >> 4 removes the remaining scale. The 384 is 256 for the clamp table
				// offset plus 128 to recentre samples, so c = 0 reads entry 384, which holds 128.
				int num11 = 384 + ((coefficients[i] + 8) >> 4);
				if (num11 >= 0 && num11 < clampTable.Length)
				{
					samples[i] = clampTable[num11];
				}
			}
		}

		/// <summary>
		/// Reads a code one bit at a time. For each length n, previousAddress[n] is the first code
		/// of that length and outputMap[n] is how many codes have that length. When the code falls
		/// inside that range, its offset from the first code, added to address[n], indexes the
		/// symbol in containerSet. Returns 9999 at end of data or after 16 bits with no match.
		/// </summary>
		private int DecodeHuffman(BuilderAttribute huffmanTable)
		{
			short num = 0;
			int num2 = 0;
			while (true)
			{
				int num3;
				if ((num3 = ReadBit()) == -1)
				{
					break;
				}
				num = (short)((num << 1) + num3);
				num2++;
				if (num - huffmanTable.previousAddress[num2] < huffmanTable.outputMap[num2])
				{
					num -= huffmanTable.previousAddress[num2];
					return huffmanTable.containerSet[huffmanTable.address[num2] + num];
				}
				if (num2 >= 16)
				{
					break;
				}
			}
			return 9999;
		}

		/// <summary>
		/// Reads bitCount bits and maps them to a signed value, where results below 2^(n-1) become
		/// negative. For n = 3, bits 010 give 2 - 7 = -5, while bits 101 give 5.
		/// </summary>
		private int ReceiveExtend(int bitCount)
		{
			int num = 0;
			for (int i = 0; i < bitCount; i++)
			{
				int num2;
				if ((num2 = ReadBit()) == -1)
				{
					return 9999;
				}
				num = (num << 1) + num2;
			}
			if (num < 1 << bitCount - 1)
			{
				num -= (1 << bitCount) - 1;
			}
			return num;
		}

		/// <summary>
		/// Reads the next entropy-coded bit, most significant first. A 0xFF byte must be followed
		/// by a zero stuffing byte. Any other following byte is a marker, and -1 is returned with
		/// that marker byte already consumed.
		/// </summary>
		private int ReadBit()
		{
			if (bitsLeft == 0)
			{
				int num;
				if ((num = ReadByte()) == -1)
				{
					return -1;
				}
				if (num == 255)
				{
					int num2;
					while ((num2 = ReadByte()) == 255)
					{
					}
					if (num2 != 0)
					{
						return -1;
					}
				}
				bitBuffer = num;
				bitsLeft = 8;
			}
			int result = (bitBuffer >> bitsLeft - 1) & 1;
			bitsLeft--;
			return result;
		}

		/// <summary>
		/// Reads markers until a scan header has been parsed, then returns true. Returns false at
		/// end of data, at the end-of-image marker, or on a bad segment. Unknown markers from 224
		/// upward are skipped using their length; other markers below 224 are treated as errors.
		/// </summary>
		internal bool ReadHeaders()
		{
			int num = 0;
			bool flag = false;
			while (!flag)
			{
				switch (num = ReadMarker())
				{
				case -1:
					return false;
				case 192:
				case 193:
					if (ReadBaselineFrameHeader())
					{
						continue;
					}
					return false;
				case 194:
					if (ReadProgressiveFrameHeader())
					{
						continue;
					}
					return false;
				case 196:
					if (ReadHuffmanTables())
					{
						continue;
					}
					return false;
				// Marker 216 has no segment and is passed over.
				case 216:
					continue;
				case 217:
					return false;
				case 218:
					if (!ReadScanHeader())
					{
						return false;
					}
					flag = true;
					continue;
				case 219:
					if (ReadQuantizationTables())
					{
						continue;
					}
					return false;
				case 221:
					if (ReadRestartInterval())
					{
						continue;
					}
					return false;
				case 224:
					if (ReadJfifSegment())
					{
						continue;
					}
					return false;
				case 225:
					ReadExifOrientation();
					continue;
				case 238:
					if (ReadAdobeSegment())
					{
						continue;
					}
					return false;
				}
				if (num < 224)
				{
					return false;
				}
				for (int i = ReadUInt16() - 2; i > 0; i--)
				{
					ReadByte();
				}
			}
			return true;
		}

		/// <summary>
		/// Frame header: length, sample precision (only 8 is accepted), height, width, and 1 to 4
		/// components. Each component has an id, sampling factors of 1 to 4 in the two nibbles, and
		/// a quantization table index below 4.
		/// </summary>
		private bool ReadBaselineFrameHeader()
		{
			int num = ReadUInt16();
			int num2 = ReadByte();
			height = ReadUInt16();
			width = ReadUInt16();
			componentCount = ReadByte();
			if (componentCount <= 0 || componentCount > 4)
			{
				componentCount = 0;
				return false;
			}
			if (num2 != 8)
			{
				return false;
			}
			for (int i = 0; i < componentCount; i++)
			{
				components[i] = new JpegComponent();
				components[i].Id = ReadByte();
				num = ReadByte();
				components[i].HorizontalSampling = (num >> 4) & 0xF;
				components[i].VerticalSampling = num & 0xF;
				components[i].QuantTableIndex = ReadByte();
				if (components[i].HorizontalSampling < 1 || components[i].HorizontalSampling > 4 || components[i].VerticalSampling < 1 || components[i].VerticalSampling > 4 || components[i].QuantTableIndex < 0 || components[i].QuantTableIndex >= 4)
				{
					return false;
				}
			}
			if (height < 0 || width < 0)
			{
				return false;
			}
			progressive = false;
			return true;
		}

		/// <summary>
		/// Same layout and checks as ReadBaselineFrameHeader, but marks the image as progressive.
		/// </summary>
		private bool ReadProgressiveFrameHeader()
		{
			int num = ReadUInt16();
			int num2 = ReadByte();
			height = ReadUInt16();
			width = ReadUInt16();
			componentCount = ReadByte();
			if (componentCount <= 0 || componentCount > 4)
			{
				componentCount = 0;
				return false;
			}
			if (num2 != 8)
			{
				return false;
			}
			for (int i = 0; i < componentCount; i++)
			{
				components[i] = new JpegComponent();
				components[i].Id = ReadByte();
				num = ReadByte();
				components[i].HorizontalSampling = (num >> 4) & 0xF;
				components[i].VerticalSampling = num & 0xF;
				components[i].QuantTableIndex = ReadByte();
				if (components[i].HorizontalSampling < 1 || components[i].HorizontalSampling > 4 || components[i].VerticalSampling < 1 || components[i].VerticalSampling > 4 || components[i].QuantTableIndex < 0 || components[i].QuantTableIndex >= 4)
				{
					return false;
				}
			}
			if (height < 0 || width < 0)
			{
				return false;
			}
			progressive = true;
			return true;
		}

		/// <summary>
		/// Checks the segment length against the component count: 3 components need length 12,
		/// since 12 - 2 - 1 = 9 = 2*3 + 3. Each selector is matched to a frame component, first by
		/// position and then by search, and the matched component's DC and AC table indices are
		/// recorded.
		/// </summary>
		private bool ReadScanHeader()
		{
			int num = ReadUInt16() - 2;
			scan.previousAddress = ReadByte();
			if (scan.previousAddress <= 0 || scan.previousAddress > 4 || scan.previousAddress > componentCount)
			{
				scan.previousAddress = 0;
				return false;
			}
			num--;
			if (num != 2 * scan.previousAddress + 3)
			{
				return false;
			}
			// A scan that names every component is interleaved; with baseline data this selects
			// the band-row path in BeginDecode.
			interleavedScan = scan.previousAddress == componentCount;
			for (int i = 0; i < componentCount; i++)
			{
				scan.address[i] = false;
			}
			for (int i = 0; i < scan.previousAddress; i++)
			{
				int num2 = ReadByte();
				int num3;
				if (num2 == components[i].Id)
				{
					num3 = i;
				}
				else
				{
					for (num3 = 0; num3 < componentCount && num2 != components[num3].Id; num3++)
					{
					}
					if (num3 == componentCount)
					{
						return false;
					}
				}
				scan.address[num3] = true;
				int num4 = ReadByte();
				scan.outputMap[num3] = (num4 >> 4) & 0xF;
				scan.containerSet[num3] = num4 & 0xF;
				if (scan.outputMap[num3] >= 4 || scan.containerSet[num3] >= 4)
				{
					return false;
				}
			}
			scan.variableEnabled = ReadByte();
			scan.parentContainer = ReadByte();
			if (scan.variableEnabled < 0 || scan.variableEnabled > 63 || scan.parentContainer < 0 || scan.parentContainer > 63)
			{
				return false;
			}
			int num5 = ReadByte();
			scan.idHandle = (num5 >> 4) & 0xF;
			scan.parentWindow = num5 & 0xF;
			return true;
		}

		private bool ReadQuantizationTables()
		{
			// Each table takes 65 bytes, or 129 when the high nibble selects 16-bit entries, so a
			// segment length of 67 holds one 8-bit table. Entries arrive in zig-zag order and are
			// stored row-major.
			for (int num = ReadUInt16() - 2; num > 0; num -= 65)
			{
				int num2 = ReadByte();
				int num3 = (num2 >> 4) & 0xF;
				num2 &= 0xF;
				if (num3 > 1 || num2 >= 4)
				{
					return false;
				}
				if (num2 == quantTableCount)
				{
					quantTableCount = num2 + 1;
				}
				for (int i = 0; i < 64; i++)
				{
					if (num3 > 0)
					{
						quantTables[num2][zigZag[i]] = (short)ReadUInt16();
					}
					else
					{
						quantTables[num2][zigZag[i]] = (short)ReadByte();
					}
				}
				if (num3 > 0)
				{
					num -= 64;
				}
			}
			return true;
		}

		/// <summary>
		/// Each table is a class and index byte, where 0x10 selects the AC set, followed by 16 code
		/// counts and then the symbols.
		/// </summary>
		private bool ReadHuffmanTables()
		{
			for (int num = ReadUInt16() - 2; num > 0; )
			{
				int num2 = ReadByte();
				num--;
				if ((num2 & 0xF) >= 4)
				{
					return false;
				}
				BuilderAttribute address;
				if ((num2 & 0x10) != 0)
				{
					num2 &= 0xF;
					if (num2 >= acTableCount)
					{
						acTableCount = num2 + 1;
					}
					address = acTables[num2];
				}
				else
				{
					num2 &= 0xF;
					if (num2 >= dcTableCount)
					{
						dcTableCount = num2 + 1;
					}
					address = dcTables[num2];
				}
				int num3 = 0;
				short num4 = 0;
				// Builds canonical code starts: the first code of each length is the previous
				// first code plus that length's count, doubled. For example, a count of 0 at
				// length 1 and 2 at length 2 gives codes 00 and 01, and length 3 then starts at
				// 100.
				for (int i = 1; i <= 16; i++)
				{
					int num5 = ReadByte();
					address.address[i] = num3;
					address.previousAddress[i] = num4;
					address.outputMap[i] = (short)num5;
					num3 += num5;
					num4 = (short)((num4 + num5) << 1);
				}
				num -= 16;
				for (int i = 0; i < num3; i++)
				{
					address.containerSet[i] = ReadByte();
				}
				num -= num3;
			}
			return true;
		}

		/// <summary>
		/// The segment must be exactly 4 bytes long, including its length field.
		/// </summary>
		private bool ReadRestartInterval()
		{
			if (ReadUInt16() != 4)
			{
				return false;
			}
			restartInterval = ReadUInt16();
			return true;
		}

		/// <summary>
		/// Sets hasJfifMarker when the segment starts with the five-byte JFIF identifier, then
		/// skips the rest of the segment.
		/// </summary>
		private bool ReadJfifSegment()
		{
			char[] array = new char[5];
			int num = ReadUInt16();
			num -= 2;
			if (num >= 5)
			{
				for (int i = 0; i < 5; i++)
				{
					int num2;
					if ((num2 = ReadByte()) == -1)
					{
						return false;
					}
					array[i] = (char)num2;
				}
				num -= 5;
				if (array[0] == 'J' && array[1] == 'F' && array[2] == 'I' && array[3] == 'F' && array[4] == '\0')
				{
					hasJfifMarker = true;
				}
			}
			for (; num > 0; num--)
			{
				if (ReadByte() == -1)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The segment must be at least 14 bytes long, including its length field, and must hold
		/// the Adobe identifier within its first 12 bytes. The 12th byte becomes colorTransform,
		/// and any bytes past 14 are skipped.
		/// </summary>
		private bool ReadAdobeSegment()
		{
			char[] array = new char[12];
			int num = ReadUInt16();
			if (num < 14)
			{
				return false;
			}
			for (int i = 0; i < 12; i++)
			{
				int num2;
				if ((num2 = ReadByte()) == -1)
				{
					return false;
				}
				array[i] = (char)num2;
			}
			if (new string(array).IndexOf("Adobe") == -1)
			{
				return false;
			}
			colorTransform = array[11];
			hasAdobeMarker = true;
			for (int i = 14; i < num; i++)
			{
				if (ReadByte() == -1)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads the whole segment into memory and checks for a four-byte signature followed by a
		/// zero word. It then parses the remainder with TiffDecoder, taking the Orientation tag of
		/// the first frame when one is present.
		/// </summary>
		private void ReadExifOrientation()
		{
			byte[] array = new byte[64];
			byte[] buffer = new byte[PdfNumberReader.ReadUShort(input, array) - 2];
			input.Read(buffer, 0, buffer.Length);
			MemoryStream memoryStream = new MemoryStream(buffer);
			memoryStream.Read(array, 0, 4);
			if (array[0] != 69 || array[1] != 120 || array[2] != 105 || array[3] != 102 || PdfNumberReader.ReadUShort(memoryStream, array) != 0)
			{
				return;
			}
			long position = memoryStream.Position;
			TiffDecoder actionStack = new TiffDecoder();
			actionStack.Initialize(memoryStream, position, false, false);
			TiffDirectoryEntry result = null;
			if (actionStack.Frames[0].TagList.TryGetValue(TiffTag.Orientation, out result))
			{
				orientation = (int)result.ValueOrOffset;
			}
		}

		/// <summary>
		/// True only when the next marker is 217.
		/// </summary>
		private bool ReadEndOfImage()
		{
			if (ReadMarker() != 217)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Skips bytes until 0xFF, then any fill 0xFF bytes, and returns the byte that follows. A
		/// zero there is stuffed data, and the search continues. At end of data it returns -1.
		/// </summary>
		private int ReadMarker()
		{
			int num;
			while (true)
			{
				num = ReadByte();
				if (num != 255 && num != -1)
				{
					continue;
				}
				while ((num = ReadByte()) == 255)
				{
				}
				if (num != 0)
				{
					break;
				}
			}
			return num;
		}

		/// <summary>
		/// Big-endian 16-bit value, or -1 if either byte is missing.
		/// </summary>
		private int ReadUInt16()
		{
			int num;
			if ((num = ReadByte()) == -1)
			{
				return -1;
			}
			int num2;
			if ((num2 = ReadByte()) == -1)
			{
				return -1;
			}
			return (num << 8) + num2;
		}

		private int ReadByte()
		{
			return input.ReadByte();
		}
	}
}
