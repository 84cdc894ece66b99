using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Decodes a JPEG stream, either into whole-image coefficient planes or one band of block rows
	/// at a time. Samples are then read back with ResolveConfig or InsertPath.
	/// </summary>
	internal class FunctionManager
	{
		private bool address;

		private bool previousAddress;

		private int outputMap;

		private int containerSet;

		private int variableEnabled;

		private int parentContainer;

		private int parentUrl;

		private bool uriList;

		private bool versionCount;

		private int sessionEnabled;

		private int lastKeywords;

		private int nextGenerator;

		private int rootContainer;

		private int containerInitialized;

		private int generatorCount;

		private int lockDisposed;

		private int rootData;

		private int rootNode;

		private int activeUserData;

		private int lockCollection;

		private int managerID;

		private int windowInstance;

		private Stream idList;

		private bool childUrl;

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

		private int previousId;

		private int currentColor;

		private int managerInstance;

		private int keywordsPosition;

		private int captionSet;

		private DomainInvoker[] idHandle = new DomainInvoker[4];

		private ContextEventArgs parentWindow = new ContextEventArgs();

		private short[][] currentName = new short[4][];

		private BuilderAttribute[] captionAvailable = new BuilderAttribute[4];

		private BuilderAttribute[] pathToken = new BuilderAttribute[4];

		private int[][][] keywordsAvailable = new int[4][][];

		private int[][] urlHandle = new int[4][];

		private int[] dataList = new int[768];

		/// <summary>
		/// Each of 0..63 appears once; entry k is the block position of the k-th coefficient read.
		/// </summary>
		private static int[] managerLength = new int[64]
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

		/// <summary>
		/// Width, height, component count, the value kept by FreeNode, and whether an Adobe segment
		/// was seen.
		/// </summary>
		internal int ConnectRegistry => currentColor;

		internal int HideImage => managerInstance;

		internal int InsertComponent => keywordsPosition;

		internal int EnableDevice => captionSet;

		internal bool NavigateNetwork => versionCount;

		/// <summary>
		/// The stream is read strictly in order and is not disposed here.
		/// </summary>
		internal FunctionManager(Stream address)
		{
			idList = address;
			parentUrl = -1;
			this.address = (previousAddress = false);
			currentColor = (managerInstance = 0);
			captionSet = 1;
			outputMap = (containerSet = 0);
			keywordsPosition = 0;
			containerInitialized = 0;
			generatorCount = (lockDisposed = (rootData = 0));
			keywordsAvailable[0] = new int[32][];
			keywordsAvailable[1] = new int[32][];
			keywordsAvailable[2] = new int[32][];
			keywordsAvailable[3] = new int[32][];
			currentName[0] = new short[64];
			currentName[1] = new short[64];
			currentName[2] = new short[64];
			currentName[3] = new short[64];
			captionAvailable[0] = new BuilderAttribute();
			captionAvailable[1] = new BuilderAttribute();
			captionAvailable[2] = new BuilderAttribute();
			captionAvailable[3] = new BuilderAttribute();
			pathToken[0] = new BuilderAttribute();
			pathToken[1] = new BuilderAttribute();
			pathToken[2] = new BuilderAttribute();
			pathToken[3] = new BuilderAttribute();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 32; j++)
				{
					keywordsAvailable[i][j] = null;
				}
				urlHandle[i] = null;
			}
			if (previousId == 0)
			{
				for (int i = -256; i < 0; i++)
				{
					// Builds a clamp table, so dataList[256 + v] is v limited to 0..255 for any v
					// from -256 to 511. For example, v = -10 gives 0 and v = 300 gives 255. The
					// color conversion and the inverse transform both depend on this range.
					dataList[256 + i] = 0;
				}
				for (int i = 0; i < 256; i++)
				{
					dataList[256 + i] = i;
				}
				for (int i = 256; i < 512; i++)
				{
					dataList[256 + i] = 255;
				}
				previousId = 1;
			}
		}

		internal bool ViewDisk(bool address, int previousAddress)
		{
			childUrl = address;
			this.address = (this.previousAddress = false);
			currentColor = (managerInstance = 0);
			keywordsPosition = 0;
			lastKeywords = 0;
			nextGenerator = 0;
			rootContainer = 0;
			uriList = false;
			versionCount = false;
			sessionEnabled = 0;
			if (!ShowPciture())
			{
				lockDisposed = managerInstance;
				return false;
			}
			if (previousAddress >= 0)
			{
				managerInstance = previousAddress;
			}
			// With one component, sampling is forced to 1x1 so the unit is a single 8x8 block.
			if (keywordsPosition == 1)
			{
				idHandle[0].previousAddress = (idHandle[0].outputMap = 1);
			}
			outputMap = idHandle[0].previousAddress;
			containerSet = idHandle[0].outputMap;
			for (int i = 1; i < keywordsPosition; i++)
			{
				if (idHandle[i].previousAddress > outputMap)
				{
					outputMap = idHandle[i].previousAddress;
				}
				if (idHandle[i].outputMap > containerSet)
				{
					containerSet = idHandle[i].outputMap;
				}
			}
			// outputMap and containerSet become the unit width and height in pixels, from the
			// largest sampling factors. For example, factors 2 and 1 give a 16x8 unit.
			outputMap *= 8;
			containerSet *= 8;
			if (parentUrl == -1)
			{
				if (keywordsPosition == 3)
				{
					// This only runs while parentUrl is still -1, so a value taken from CleanStub
					// wins. For three components, conversion is skipped only when no JFIF segment
					// was seen and the component ids are exactly 82, 71, 66.
					parentUrl = ((uriList || idHandle[0].address != 82 || idHandle[1].address != 71 || idHandle[2].address != 66) ? 1 : 0);
				}
				else
				{
					parentUrl = 0;
				}
			}
			// The whole image is kept as coefficient planes when the frame was read by
			// BatchBuildRegistry or the first scan leaves out a component. Otherwise decoding
			// streams one band of block rows at a time into keywordsAvailable.
			if (this.address || !this.previousAddress)
			{
				// Pads the width up to a whole number of units: width 100 with a 16-pixel unit
				// gives (100 + 15) / 16 * 16 = 112.
				variableEnabled = (currentColor + outputMap - 1) / outputMap * outputMap;
				parentContainer = (managerInstance + containerSet - 1) / containerSet * containerSet;
				// The product is checked in 64-bit because each plane is allocated as one int
				// array of this length.
				if ((long)variableEnabled * parentContainer > int.MaxValue)
				{
					return false;
				}
				for (int j = 0; j < keywordsPosition; j++)
				{
					urlHandle[j] = new int[variableEnabled * parentContainer];
				}
				bool flag;
				// Each pass decodes one scan, then reads markers up to the next scan header. The
				// loop ends when ShowPciture returns false, which includes reaching the end marker
				// or the end of the stream. Only after that are the planes converted to pixels.
				do
				{
					activeUserData = 208;
					EnableDialog();
					DeleteDatabase();
					flag = ShowPciture();
				}
				while (flag);
				InsertProcess();
				containerInitialized = 0;
				generatorCount = 0;
				lockDisposed = 0;
			}
			else
			{
				variableEnabled = (currentColor + outputMap - 1) / outputMap * outputMap;
				for (int j = 0; j < keywordsPosition; j++)
				{
					for (int k = 0; k < containerSet; k++)
					{
						// Only containerSet rows per component are held, at most 4 * 8 = 32,
						// matching the 32 row slots made in the constructor.
						keywordsAvailable[j][k] = new int[variableEnabled];
					}
				}
				containerInitialized = 0;
				generatorCount = 0;
				lockDisposed = 0;
				// Setting rootData to the band height makes the first read decode a new band.
				rootData = containerSet;
				activeUserData = 208;
				EnableDialog();
			}
			return true;
		}

		internal void HideOptions(Stream address, bool previousAddress)
		{
			// Bytes per pixel: four when a three-component image is requested with childUrl set,
			// otherwise the component count.
			int num = ((keywordsPosition == 3 && childUrl) ? 4 : keywordsPosition);
			if (previousAddress)
			{
				byte[] array2 = new byte[num];
				// Writes 3 bytes per pixel into the first strip, so that strip must hold at least
				// 3 * width * height bytes.
				byte[] array3 = (address as PdfImageStream).Strips[0];
				if (childUrl)
				{
					double n = 0.0;
					double n2 = 0.0;
					double n3 = 0.0;
					double[] array4 = new double[4];
					byte b3 = 0;
					byte b2 = 0;
					byte b = 0;
					for (int i = 0; i < currentColor * managerInstance; i++)
					{
						InsertPath(array2, 0);
						array4[0] = (double)(int)array2[0] / 255.0;
						array4[1] = (double)(int)array2[1] / 255.0;
						array4[2] = (double)(int)array2[2] / 255.0;
						array4[3] = (double)(int)array2[3] / 255.0;
						PdfColorUtility.ConvertCmykToRgb(array4, 0, ref n, ref n2, ref n3);
						// Adding 0.5 before the cast rounds each channel to the nearest byte.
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
					for (int i = 0; i < currentColor * managerInstance; i++)
					{
						InsertPath(array2, 0);
						array3[3 * i] = array2[0];
						array3[3 * i + 1] = array2[1];
						array3[3 * i + 2] = array2[2];
					}
				}
				return;
			}
			// One row of num bytes per pixel is written to the stream at a time.
			byte[] array5 = new byte[num * currentColor];
			for (int j = 0; j < managerInstance; j++)
			{
				int num2 = 0;
				for (int k = 0; k < currentColor; k++)
				{
					InsertPath(array5, num2);
					num2 += num;
				}
				address.Write(array5, 0, array5.Length);
			}
		}

		/// <summary>
		/// Drops the decoded buffers; ViewDisk must run again before samples are read.
		/// </summary>
		internal void ExtractSolution()
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 32; j++)
				{
					keywordsAvailable[i][j] = null;
				}
				urlHandle[i] = null;
			}
		}

		/// <summary>
		/// Returns one sample and advances component first, then column, then row. Returns -1 once
		/// every row is read.
		/// </summary>
		internal int ResolveConfig()
		{
			if (lockDisposed >= managerInstance)
			{
				return -1;
			}
			int result;
			if (address || !previousAddress)
			{
				result = urlHandle[containerInitialized][lockDisposed * variableEnabled + generatorCount];
				if (++containerInitialized == keywordsPosition)
				{
					containerInitialized = 0;
					if (++generatorCount == currentColor)
					{
						generatorCount = 0;
						lockDisposed++;
					}
				}
			}
			else
			{
				// Decodes the next band when the current one is used up. A decode failure ends the
				// image early.
				if (rootData >= containerSet)
				{
					if (!RemovePlugin())
					{
						lockDisposed = managerInstance;
						return -1;
					}
					containerInitialized = 0;
					generatorCount = 0;
					rootData = 0;
				}
				result = keywordsAvailable[containerInitialized][rootData][generatorCount];
				if (++containerInitialized == keywordsPosition)
				{
					containerInitialized = 0;
					if (++generatorCount == currentColor)
					{
						generatorCount = 0;
						lockDisposed++;
						rootData++;
						if (lockDisposed == managerInstance)
						{
							GenerateEditor();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Writes one pixel's components at the given offset and advances one pixel.
		/// </summary>
		internal void InsertPath(byte[] address, int previousAddress)
		{
			if (lockDisposed >= managerInstance)
			{
				return;
			}
			if (this.address || !this.previousAddress)
			{
				for (int i = 0; i < keywordsPosition; i++)
				{
					address[i + previousAddress] = (byte)urlHandle[i][lockDisposed * variableEnabled + generatorCount];
				}
				containerInitialized = 0;
				if (++generatorCount == currentColor)
				{
					generatorCount = 0;
					lockDisposed++;
				}
				return;
			}
			if (rootData >= containerSet)
			{
				if (!RemovePlugin())
				{
					lockDisposed = managerInstance;
					return;
				}
				containerInitialized = 0;
				generatorCount = 0;
				rootData = 0;
			}
			for (int i = 0; i < keywordsPosition; i++)
			{
				address[i + previousAddress] = (byte)keywordsAvailable[i][rootData][generatorCount];
			}
			containerInitialized = 0;
			if (++generatorCount == currentColor)
			{
				generatorCount = 0;
				lockDisposed++;
				rootData++;
				if (lockDisposed == managerInstance)
				{
					GenerateEditor();
				}
			}
		}

		/// <summary>
		/// Returns the current sample without advancing.
		/// </summary>
		private int EditPartition()
		{
			if (lockDisposed >= managerInstance)
			{
				return -1;
			}
			if (address || !previousAddress)
			{
				return urlHandle[containerInitialized][lockDisposed * variableEnabled + generatorCount];
			}
			if (rootData >= containerSet)
			{
				if (!RemovePlugin())
				{
					lockDisposed = managerInstance;
					return -1;
				}
				containerInitialized = 0;
				generatorCount = 0;
				rootData = 0;
			}
			return keywordsAvailable[containerInitialized][rootData][generatorCount];
		}

		/// <summary>
		/// Resets the bit buffer, restart countdown, every component's predictor and the
		/// end-of-band run at each scan or restart.
		/// </summary>
		private void EnableDialog()
		{
			windowInstance = 0;
			rootNode = sessionEnabled;
			for (int i = 0; i < keywordsPosition; i++)
			{
				idHandle[i].variableEnabled = 0;
			}
			lockCollection = 0;
		}

		private bool RemovePlugin()
		{
			int[] array = new int[64];
			int[] array2 = new int[64];
			for (int i = 0; i < currentColor; i += outputMap)
			{
				// When a restart interval is set and its countdown hits zero, the next marker must
				// equal the expected code. After that, the predictors and bit buffer are reset.
				if (sessionEnabled > 0 && rootNode == 0)
				{
					if (UpdateProject() != activeUserData)
					{
						return false;
					}
					// The expected restart code cycles through 208..215 and wraps back to 208.
					if (++activeUserData == 216)
					{
						activeUserData = 208;
					}
					EnableDialog();
				}
				for (int j = 0; j < keywordsPosition; j++)
				{
					int num = idHandle[j].previousAddress;
					int num2 = idHandle[j].outputMap;
					// num3/num4 are the pixel span of one block of this component inside the unit.
					// num5/num6 are how many times each sample is repeated. For example, a 16-wide
					// unit with h = 1 gives num3 = 16 and num5 = 2.
					int num3 = outputMap / num;
					int num4 = containerSet / num2;
					int num5 = num3 / 8;
					int num6 = num4 / 8;
					for (int i2 = 0; i2 < containerSet; i2 += num4)
					{
						for (int j2 = 0; j2 < outputMap; j2 += num3)
						{
							if (!AllocateControl(captionAvailable[parentWindow.outputMap[j]], pathToken[parentWindow.containerSet[j]], ref idHandle[j].variableEnabled, array))
							{
								return false;
							}
							ViewMenu(currentName[idHandle[j].containerSet], array, array2);
							// The 1x and 2x cases are unrolled copies of the general replication
							// loop below.
							if (num5 == 1 && num6 == 1)
							{
								for (int k = 0; k < 8; k++)
								{
									int[] array3 = keywordsAvailable[j][i2 + k];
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
							if (num5 == 2 && num6 == 2)
							{
								for (int k = 0; k < 16; k += 2)
								{
									int[] pixels = keywordsAvailable[j][i2 + k];
									int[] pixels2 = keywordsAvailable[j][i2 + k + 1];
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
											keywordsAvailable[j][i2 + rowOffset + row2][i + j2 + colOffset + col2] = array2[num16];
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
				rootNode--;
				if (parentUrl == 0)
				{
					continue;
				}
				if (keywordsPosition == 3)
				{
					for (int j = 0; j < containerSet; j++)
					{
						for (int k = 0; k < outputMap; k++)
						{
							int num17 = keywordsAvailable[0][j][i + k];
							int num18 = keywordsAvailable[1][j][i + k] - 128;
							int num19 = keywordsAvailable[2][j][i + k] - 128;
							// Fixed-point 16.16 color conversion; adding 32768 before the shift
							// rounds to nearest. When both chroma samples are 128 their offsets
							// are 0, so all three outputs equal the first sample. Each result v is
							// looked up at dataList[256 + v], which clamps it to 0..255.
							int num20 = (num17 << 16) + 91881 * num19 + 32768 >> 16;
							keywordsAvailable[0][j][i + k] = dataList[256 + num20];
							int num21 = (num17 << 16) + -22553 * num18 + -46802 * num19 + 32768 >> 16;
							keywordsAvailable[1][j][i + k] = dataList[256 + num21];
							int num22 = (num17 << 16) + 116130 * num18 + 32768 >> 16;
							keywordsAvailable[2][j][i + k] = dataList[256 + num22];
						}
					}
				}
				else
				{
					if (keywordsPosition != 4)
					{
						continue;
					}
					for (int j = 0; j < containerSet; j++)
					{
						for (int k = 0; k < outputMap; k++)
						{
							int num23 = keywordsAvailable[0][j][i + k];
							int num24 = keywordsAvailable[1][j][i + k] - 128;
							int num25 = keywordsAvailable[2][j][i + k] - 128;
							int num26 = (num23 << 16) + 91881 * num25 + 32768 >> 16;
							// Four-component data is stored inverted, so each converted channel is
							// taken from 255.
							keywordsAvailable[0][j][i + k] = 255 - dataList[256 + num26];
							int num27 = (num23 << 16) + -22553 * num24 + -46802 * num25 + 32768 >> 16;
							keywordsAvailable[1][j][i + k] = 255 - dataList[256 + num27];
							int num28 = (num23 << 16) + 116130 * num24 + 32768 >> 16;
							keywordsAvailable[2][j][i + k] = 255 - dataList[256 + num28];
						}
					}
				}
			}
			return true;
		}

		private void DeleteDatabase()
		{
			int[] array = new int[64];
			int num;
			int num2;
			if (parentWindow.previousAddress == 1)
			{
				// A scan with one component is not interleaved. Its unit is a single block of that
				// component, scaled to pixel span, rather than the whole multi-component unit.
				num = 0;
				while (num < keywordsPosition && !parentWindow.address[num])
				{
					num++;
				}
				num2 = outputMap / idHandle[num].previousAddress;
				num = containerSet / idHandle[num].outputMap;
			}
			else
			{
				num2 = outputMap;
				num = containerSet;
			}
			for (int i = 0; i < managerInstance; i += num)
			{
				for (int j = 0; j < currentColor; j += num2)
				{
					if (sessionEnabled > 0 && rootNode == 0)
					{
						if (UpdateProject() != activeUserData)
						{
							return;
						}
						if (++activeUserData == 216)
						{
							activeUserData = 208;
						}
						EnableDialog();
					}
					for (int k = 0; k < keywordsPosition; k++)
					{
						if (!parentWindow.address[k])
						{
							continue;
						}
						int num3 = idHandle[k].previousAddress;
						int num4 = idHandle[k].outputMap;
						int num5 = outputMap / num3;
						int num6 = containerSet / num4;
						int num7 = num6 / 8;
						for (int l = 0; l < num; l += num6)
						{
							for (int m = 0; m < num2; m += num5)
							{
								int[] array2 = urlHandle[k];
								int num8 = (i + l) * variableEnabled + j + m;
								// A block's 64 coefficients are stored in its own pixel area: 8
								// contiguous values per row, with rows spaced by the vertical
								// repeat factor. InsertProcess reads them back with the same
								// layout.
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
									num8 += variableEnabled * num7;
								}
								if (address)
								{
									if (!OrderStore(captionAvailable[parentWindow.outputMap[k]], pathToken[parentWindow.containerSet[k]], ref idHandle[k].variableEnabled, array))
									{
										return;
									}
								}
								else if (!AllocateControl(captionAvailable[parentWindow.outputMap[k]], pathToken[parentWindow.containerSet[k]], ref idHandle[k].variableEnabled, array))
								{
									return;
								}
								array2 = urlHandle[k];
								num8 = (i + l) * variableEnabled + j + m;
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
									num8 += variableEnabled * num7;
								}
							}
						}
					}
					rootNode--;
				}
			}
		}

		private bool AllocateControl(BuilderAttribute address, BuilderAttribute previousAddress, ref int outputMap, int[] containerSet)
		{
			int num = SplitLine(address);
			if (num == 9999)
			{
				return false;
			}
			int num2 = ((num > 0) ? NavigateFile(num) : 0);
			if (num2 == 9999)
			{
				return false;
			}
			containerSet[0] = (outputMap += num2);
			// The block array is reused, so every coefficient after the first must be cleared
			// before the run-length data fills it.
			for (int i = 1; i < 64; i++)
			{
				containerSet[i] = 0;
			}
			for (int i = 1; i < 64; )
			{
				int num3 = 0;
				int num4;
				// Up to three 240 symbols in a row each add 16 to the zero run before the next
				// symbol is read.
				for (num4 = SplitLine(previousAddress); num4 == 240 && num3 < 48; num4 = SplitLine(previousAddress))
				{
					num3 += 16;
				}
				if (num4 == 9999)
				{
					return false;
				}
				if (num4 == 0)
				{
					break;
				}
				// High nibble is the zero run and low nibble is the value size; a symbol of 0 ends
				// the block.
				num3 += (num4 >> 4) & 0xF;
				num = num4 & 0xF;
				num2 = NavigateFile(num);
				if (num2 == 9999)
				{
					return false;
				}
				i += num3;
				// Positions past 63 are read but not stored.
				if (i < 64)
				{
					int num5 = managerLength[i++];
					containerSet[num5] = num2;
				}
			}
			return true;
		}

		private bool OrderStore(BuilderAttribute address, BuilderAttribute previousAddress, ref int outputMap, int[] containerSet)
		{
			// Progressive path. The fields of parentWindow give the spectral range
			// (variableEnabled to parentContainer) and the bit shift (parentWindow). The first
			// pass for the first coefficient adds the shifted difference; a later pass adds one
			// shifted bit.
			int num = parentWindow.variableEnabled;
			if (num == 0)
			{
				if (parentWindow.idHandle == 0)
				{
					int num2 = SplitLine(address);
					if (num2 == 9999)
					{
						return false;
					}
					int num3 = ((num2 > 0) ? NavigateFile(num2) : 0);
					if (num3 == 9999)
					{
						return false;
					}
					containerSet[0] += (outputMap += num3) << parentWindow.parentWindow;
				}
				else
				{
					int num2 = PublishOutline();
					if (num2 == 9999)
					{
						return false;
					}
					containerSet[0] += num2 << parentWindow.parentWindow;
				}
				num++;
			}
			if (parentWindow.parentContainer == 0)
			{
				return true;
			}
			// lockCollection counts remaining blocks in an end-of-band run. Those blocks only
			// receive correction bits for coefficients that are already nonzero.
			if (lockCollection > 0)
			{
				while (num <= parentWindow.parentContainer)
				{
					int num4 = managerLength[num++];
					if (containerSet[num4] != 0)
					{
						int num5 = PublishOutline();
						if (num5 == -1)
						{
							return false;
						}
						if (num5 != 0)
						{
							// A correction bit moves the magnitude away from zero by one step at
							// the current shift, keeping the sign.
							containerSet[num4] += (containerSet[num4] > 0 ? 1 : -1) << parentWindow.parentWindow;
						}
					}
				}
				lockCollection--;
			}
			else
			{
				while (num <= parentWindow.parentContainer)
				{
					int num6 = SplitLine(previousAddress);
					if (num6 == 9999)
					{
						return false;
					}
					int num5;
					// Passes 16 zero positions, refining any nonzero coefficients met along the
					// way.
					if (num6 == 240)
					{
						for (int i = 0; i < 16; )
						{
							int num4 = managerLength[num++ % managerLength.Length];
							if (containerSet[num4] == 0)
							{
								i++;
								continue;
							}
							num5 = PublishOutline();
							if (num5 == -1)
							{
								return false;
							}
							if (num5 != 0)
							{
								containerSet[num4] += (containerSet[num4] > 0 ? 1 : -1) << parentWindow.parentWindow;
							}
						}
					}
					else
					{
						int num4;
						int i;
						if ((num6 & 0xF) == 0)
						{
							// Run length is 2^r plus r extra bits. For example, r = 2 with bits 01
							// gives 1 + 4 = 5 blocks, including this one, so 4 remain after the
							// decrement.
							num4 = num6 >> 4;
							lockCollection = 0;
							for (i = 0; i < num4; i++)
							{
								num5 = PublishOutline();
								if (num5 == -1)
								{
									return false;
								}
								lockCollection = (lockCollection << 1) | num5;
							}
							lockCollection += 1 << num4;
							while (num <= parentWindow.parentContainer)
							{
								num4 = managerLength[num++];
								if (containerSet[num4] != 0)
								{
									num5 = PublishOutline();
									if (num5 == -1)
									{
										return false;
									}
									if (num5 != 0)
									{
										containerSet[num4] += (containerSet[num4] > 0 ? 1 : -1) << parentWindow.parentWindow;
									}
								}
							}
							lockCollection--;
							continue;
						}
						int num7 = (num6 >> 4) & 0xF;
						num6 &= 0xF;
						int num8 = NavigateFile(num6);
						if (num8 == 9999)
						{
							return false;
						}
						// Passes num7 zero positions, refining nonzero ones in between, then
						// stores the new value at the next zero position.
						i = 0;
						do
						{
							num4 = managerLength[num++ % managerLength.Length];
							while (containerSet[num4] != 0)
							{
								num5 = PublishOutline();
								if (num5 == -1)
								{
									return false;
								}
								if (num5 != 0)
								{
									containerSet[num4] += (containerSet[num4] > 0 ? 1 : -1) << parentWindow.parentWindow;
								}
								num4 = managerLength[num++ % managerLength.Length];
							}
							i++;
						}
						while (i <= num7);
						containerSet[num4] = num8 << parentWindow.parentWindow;
					}
				}
			}
			return true;
		}

		private void InsertProcess()
		{
			int[] array = new int[64];
			int[] array2 = new int[64];
			for (int i = 0; i < parentContainer; i += containerSet)
			{
				for (int j = 0; j < variableEnabled; j += outputMap)
				{
					for (int k = 0; k < keywordsPosition; k++)
					{
						short[] table = currentName[idHandle[k].containerSet];
						int bits = idHandle[k].previousAddress;
						int num = idHandle[k].outputMap;
						int num2 = outputMap / bits;
						int num3 = containerSet / num;
						int num4 = num2 / 8;
						int num5 = num3 / 8;
						for (int l = 0; l < containerSet; l += num3)
						{
							for (int m = 0; m < outputMap; m += num2)
							{
								int[] array3 = urlHandle[k];
								int num6 = (i + l) * variableEnabled + j + m;
								// The block is copied out before any pixel is written, because the
								// output area overlaps the coefficient slots.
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
									num6 += variableEnabled * num5;
								}
								ViewMenu(table, array, array2);
								array3 = urlHandle[k];
								num6 = (i + l) * variableEnabled + j + m;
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
										num6 += variableEnabled;
									}
									continue;
								}
								if (num4 == 2 && num5 == 2)
								{
									int num7 = num6 + variableEnabled;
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
										num6 += variableEnabled * 2;
										num7 += variableEnabled * 2;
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
											num12 += variableEnabled;
										}
										num10++;
										num11 += num4;
									}
									num6 += variableEnabled * num5;
								}
							}
						}
					}
					if (parentUrl == 0)
					{
						continue;
					}
					if (keywordsPosition == 3)
					{
						for (int l = 0; l < containerSet; l++)
						{
							int[] array4 = urlHandle[0];
							int num13 = (i + l) * variableEnabled + j;
							int[] array5 = urlHandle[1];
							int num14 = (i + l) * variableEnabled + j;
							int[] array6 = urlHandle[2];
							int num15 = (i + l) * variableEnabled + j;
							for (int m = 0; m < outputMap; m++)
							{
								int num16 = array4[num13];
								int num17 = array5[num14] - 128;
								int num18 = array6[num15] - 128;
								int num19 = (num16 << 16) + 91881 * num18 + 32768 >> 16;
								array4[num13++] = dataList[256 + num19];
								int num20 = (num16 << 16) + -22553 * num17 + -46802 * num18 + 32768 >> 16;
								array5[num14++] = dataList[256 + num20];
								int num21 = (num16 << 16) + 116130 * num17 + 32768 >> 16;
								array6[num15++] = dataList[256 + num21];
							}
						}
					}
					else
					{
						if (keywordsPosition != 4)
						{
							continue;
						}
						for (int l = 0; l < containerSet; l++)
						{
							int[] array7 = urlHandle[0];
							int num22 = (i + l) * variableEnabled + j;
							int[] array8 = urlHandle[1];
							int num23 = (i + l) * variableEnabled + j;
							int[] array9 = urlHandle[2];
							int num24 = (i + l) * variableEnabled + j;
							for (int m = 0; m < outputMap; m++)
							{
								int num25 = array7[num22];
								int num26 = array8[num23] - 128;
								int num27 = array9[num24] - 128;
								int num28 = (num25 << 16) + 91881 * num27 + 32768 >> 16;
								array7[num22++] = 255 - dataList[256 + num28];
								int num29 = (num25 << 16) + -22553 * num26 + -46802 * num27 + 32768 >> 16;
								array8[num23++] = 255 - dataList[256 + num29];
								int num30 = (num25 << 16) + 116130 * num26 + 32768 >> 16;
								array9[num24++] = 255 - dataList[256 + num30];
							}
						}
					}
				}
			}
		}

		private void ViewMenu(short[] address, int[] previousAddress, int[] outputMap)
		{
			// Dequantizes in place with the table in block order, then runs a row pass and a
			// column pass. The input array is overwritten, so callers must refill it before each
			// block.
			for (int i = 0; i < 64; i++)
			{
				previousAddress[i] *= address[i];
			}
			for (int i = 0; i < 64; i += 8)
			{
				// A row whose seven later entries are all zero only needs the scaled first entry
				// copied across. This skips the full butterfly.
				if (previousAddress[i + 1] == 0 && previousAddress[i + 2] == 0 && previousAddress[i + 3] == 0 && previousAddress[i + 4] == 0 && previousAddress[i + 5] == 0 && previousAddress[i + 6] == 0 && previousAddress[i + 7] == 0)
				{
					int num = (5793 * previousAddress[i] + 512) >> 10;
					previousAddress[i] = num;
					previousAddress[i + 1] = num;
					previousAddress[i + 2] = num;
					previousAddress[i + 3] = num;
					previousAddress[i + 4] = num;
					previousAddress[i + 5] = num;
					previousAddress[i + 6] = num;
					previousAddress[i + 7] = num;
					continue;
				}
				int num2 = (5793 * previousAddress[i] + 128) >> 8;
				int num3 = (5793 * previousAddress[i + 4] + 128) >> 8;
				int num4 = previousAddress[i + 2];
				int num5 = previousAddress[i + 6];
				int num6 = (2896 * (previousAddress[i + 1] - previousAddress[i + 7]) + 128) >> 8;
				int num7 = (2896 * (previousAddress[i + 1] + previousAddress[i + 7]) + 128) >> 8;
				int num8 = previousAddress[i + 3] << 4;
				int num9 = previousAddress[i + 5] << 4;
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
				previousAddress[i] = num2 + num7;
				previousAddress[i + 7] = num2 - num7;
				previousAddress[i + 1] = num3 + num9;
				previousAddress[i + 6] = num3 - num9;
				previousAddress[i + 2] = num4 + num8;
				previousAddress[i + 5] = num4 - num8;
				previousAddress[i + 3] = num5 + num6;
				previousAddress[i + 4] = num5 - num6;
			}
			for (int i = 0; i < 8; i++)
			{
				if (previousAddress[i + 8] == 0 && previousAddress[i + 16] == 0 && previousAddress[i + 24] == 0 && previousAddress[i + 32] == 0 && previousAddress[i + 40] == 0 && previousAddress[i + 48] == 0 && previousAddress[i + 56] == 0)
				{
					// Same shortcut for columns. The shift of 14 also removes the extra precision
					// the row pass kept.
					int num = (5793 * previousAddress[i] + 8192) >> 14;
					previousAddress[i] = num;
					previousAddress[i + 8] = num;
					previousAddress[i + 16] = num;
					previousAddress[i + 24] = num;
					previousAddress[i + 32] = num;
					previousAddress[i + 40] = num;
					previousAddress[i + 48] = num;
					previousAddress[i + 56] = num;
					continue;
				}
				int num2 = (5793 * previousAddress[i] + 2048) >> 12;
				int num3 = (5793 * previousAddress[i + 32] + 2048) >> 12;
				int num4 = previousAddress[i + 16];
				int num5 = previousAddress[i + 48];
				int num6 = (2896 * (previousAddress[i + 8] - previousAddress[i + 56]) + 2048) >> 12;
				int num7 = (2896 * (previousAddress[i + 8] + previousAddress[i + 56]) + 2048) >> 12;
				int num8 = previousAddress[i + 24];
				int num9 = previousAddress[i + 40];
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
				previousAddress[i] = num2 + num7;
				previousAddress[i + 56] = num2 - num7;
				previousAddress[i + 8] = num3 + num9;
				previousAddress[i + 48] = num3 - num9;
				previousAddress[i + 16] = num4 + num8;
				previousAddress[i + 40] = num4 - num8;
				previousAddress[i + 24] = num5 + num6;
				previousAddress[i + 32] = num5 - num6;
			}
			for (int i = 0; i < 64; i++)
			{
				// Rounds away the 4 fraction bits kept by the passes and adds 384 (the 256 table
				// offset plus a 128 level shift). A result of 0 maps to dataList[384], which is
				// 128. Indexes outside the table leave the output slot unchanged.
				int num11 = 384 + ((previousAddress[i] + 8) >> 4);
				if (num11 >= 0 && num11 < dataList.Length)
				{
					outputMap[i] = dataList[num11];
				}
			}
		}

		private int SplitLine(BuilderAttribute address)
		{
			short num = 0;
			int num2 = 0;
			while (true)
			{
				int num3;
				if ((num3 = PublishOutline()) == -1)
				{
					break;
				}
				// Reads codes one bit at a time. For length n, the code matches when it falls
				// within the count of codes starting at that length's first code. 9999 means end
				// of data or no match within 16 bits.
				num = (short)((num << 1) + num3);
				num2++;
				if (num - address.previousAddress[num2] < address.outputMap[num2])
				{
					num -= address.previousAddress[num2];
					return address.containerSet[address.address[num2] + num];
				}
				if (num2 >= 16)
				{
					break;
				}
			}
			return 9999;
		}

		private int NavigateFile(int address)
		{
			int num = 0;
			for (int i = 0; i < address; i++)
			{
				int num2;
				if ((num2 = PublishOutline()) == -1)
				{
					return 9999;
				}
				num = (num << 1) + num2;
			}
			// Sign extension for a size-n value: a leading 0 bit means negative. For n = 3, bits
			// 010 give 2 - 7 = -5 and bits 110 give 6.
			if (num < 1 << address - 1)
			{
				num -= (1 << address) - 1;
			}
			return num;
		}

		private int PublishOutline()
		{
			if (windowInstance == 0)
			{
				int num;
				if ((num = CloseSelection()) == -1)
				{
					return -1;
				}
				// A 255 byte inside entropy data must be followed by 0, and the 255 itself is the
				// data. Any other following byte is a marker and ends the bit stream with -1.
				if (num == 255)
				{
					int num2;
					while ((num2 = CloseSelection()) == 255)
					{
					}
					if (num2 != 0)
					{
						return -1;
					}
				}
				managerID = num;
				windowInstance = 8;
			}
			// Bits are taken most significant first.
			int result = (managerID >> windowInstance - 1) & 1;
			windowInstance--;
			return result;
		}

		internal bool ShowPciture()
		{
			int num = 0;
			bool flag = false;
			while (!flag)
			{
				// Reads header markers until a scan header has been parsed, which is the only path
				// that returns true.
				switch (num = UpdateProject())
				{
				case -1:
					return false;
				case 192:
				case 193:
					if (SearchPlugin())
					{
						continue;
					}
					return false;
				case 194:
					if (BatchBuildRegistry())
					{
						continue;
					}
					return false;
				case 196:
					if (EnableImage())
					{
						continue;
					}
					return false;
				case 216:
					continue;
				case 217:
					return false;
				case 218:
					if (!EnableBookmark())
					{
						return false;
					}
					flag = true;
					continue;
				case 219:
					if (ShowMenu())
					{
						continue;
					}
					return false;
				case 221:
					if (ResolveLine())
					{
						continue;
					}
					return false;
				case 224:
					if (CheckDrive())
					{
						continue;
					}
					return false;
				case 225:
					FreeNode();
					continue;
				case 238:
					if (CleanStub())
					{
						continue;
					}
					return false;
				}
				// Unknown codes below 224 stop parsing. Codes from 224 upward are skipped using
				// their length field, which counts itself.
				if (num < 224)
				{
					return false;
				}
				for (int i = DeleteVector() - 2; i > 0; i--)
				{
					CloseSelection();
				}
			}
			return true;
		}

		private bool SearchPlugin()
		{
			int num = DeleteVector();
			int num2 = CloseSelection();
			managerInstance = DeleteVector();
			currentColor = DeleteVector();
			keywordsPosition = CloseSelection();
			if (keywordsPosition <= 0 || keywordsPosition > 4)
			{
				keywordsPosition = 0;
				return false;
			}
			// Only 8-bit samples are accepted. Height and width are already stored even if
			// validation fails later.
			if (num2 != 8)
			{
				return false;
			}
			for (int i = 0; i < keywordsPosition; i++)
			{
				idHandle[i] = new DomainInvoker();
				idHandle[i].address = CloseSelection();
				num = CloseSelection();
				idHandle[i].previousAddress = (num >> 4) & 0xF;
				idHandle[i].outputMap = num & 0xF;
				idHandle[i].containerSet = CloseSelection();
				// Sampling factors must be 1..4 and the table selector 0..3, because the
				// per-component arrays have four slots.
				if (idHandle[i].previousAddress < 1 || idHandle[i].previousAddress > 4 || idHandle[i].outputMap < 1 || idHandle[i].outputMap > 4 || idHandle[i].containerSet < 0 || idHandle[i].containerSet >= 4)
				{
					return false;
				}
			}
			if (managerInstance < 0 || currentColor < 0)
			{
				return false;
			}
			address = false;
			return true;
		}

		private bool BatchBuildRegistry()
		{
			int num = DeleteVector();
			int num2 = CloseSelection();
			managerInstance = DeleteVector();
			currentColor = DeleteVector();
			keywordsPosition = CloseSelection();
			if (keywordsPosition <= 0 || keywordsPosition > 4)
			{
				keywordsPosition = 0;
				return false;
			}
			if (num2 != 8)
			{
				return false;
			}
			for (int i = 0; i < keywordsPosition; i++)
			{
				idHandle[i] = new DomainInvoker();
				idHandle[i].address = CloseSelection();
				num = CloseSelection();
				idHandle[i].previousAddress = (num >> 4) & 0xF;
				idHandle[i].outputMap = num & 0xF;
				idHandle[i].containerSet = CloseSelection();
				if (idHandle[i].previousAddress < 1 || idHandle[i].previousAddress > 4 || idHandle[i].outputMap < 1 || idHandle[i].outputMap > 4 || idHandle[i].containerSet < 0 || idHandle[i].containerSet >= 4)
				{
					return false;
				}
			}
			if (managerInstance < 0 || currentColor < 0)
			{
				return false;
			}
			// Marks that every later scan is decoded with OrderStore and that the whole image is
			// buffered.
			address = true;
			return true;
		}

		private bool EnableBookmark()
		{
			int num = DeleteVector() - 2;
			parentWindow.previousAddress = CloseSelection();
			if (parentWindow.previousAddress <= 0 || parentWindow.previousAddress > 4 || parentWindow.previousAddress > keywordsPosition)
			{
				parentWindow.previousAddress = 0;
				return false;
			}
			num--;
			// The length, minus the count byte, must be 2 bytes per component plus 3. For three
			// components that is 9.
			if (num != 2 * parentWindow.previousAddress + 3)
			{
				return false;
			}
			// True when this scan covers every component, which is what allows band-by-band
			// decoding.
			previousAddress = parentWindow.previousAddress == keywordsPosition;
			for (int i = 0; i < keywordsPosition; i++)
			{
				parentWindow.address[i] = false;
			}
			for (int i = 0; i < parentWindow.previousAddress; i++)
			{
				int num2 = CloseSelection();
				int num3;
				// Ids are matched at the same position first, then by searching all components.
				if (num2 == idHandle[i].address)
				{
					num3 = i;
				}
				else
				{
					for (num3 = 0; num3 < keywordsPosition && num2 != idHandle[num3].address; num3++)
					{
					}
					if (num3 == keywordsPosition)
					{
						return false;
					}
				}
				parentWindow.address[num3] = true;
				int num4 = CloseSelection();
				parentWindow.outputMap[num3] = (num4 >> 4) & 0xF;
				parentWindow.containerSet[num3] = num4 & 0xF;
				if (parentWindow.outputMap[num3] >= 4 || parentWindow.containerSet[num3] >= 4)
				{
					return false;
				}
			}
			parentWindow.variableEnabled = CloseSelection();
			parentWindow.parentContainer = CloseSelection();
			if (parentWindow.variableEnabled < 0 || parentWindow.variableEnabled > 63 || parentWindow.parentContainer < 0 || parentWindow.parentContainer > 63)
			{
				return false;
			}
			int num5 = CloseSelection();
			parentWindow.idHandle = (num5 >> 4) & 0xF;
			parentWindow.parentWindow = num5 & 0xF;
			return true;
		}

		private bool ShowMenu()
		{
			// Each table is 1 byte plus 64 entries; 16-bit entries take 64 more bytes. Values are
			// stored in block order through managerLength.
			for (int num = DeleteVector() - 2; num > 0; num -= 65)
			{
				int num2 = CloseSelection();
				int num3 = (num2 >> 4) & 0xF;
				num2 &= 0xF;
				if (num3 > 1 || num2 >= 4)
				{
					return false;
				}
				if (num2 == lastKeywords)
				{
					lastKeywords = num2 + 1;
				}
				for (int i = 0; i < 64; i++)
				{
					if (num3 > 0)
					{
						currentName[num2][managerLength[i]] = (short)DeleteVector();
					}
					else
					{
						currentName[num2][managerLength[i]] = (short)CloseSelection();
					}
				}
				if (num3 > 0)
				{
					num -= 64;
				}
			}
			return true;
		}

		private bool EnableImage()
		{
			for (int num = DeleteVector() - 2; num > 0; )
			{
				int num2 = CloseSelection();
				num--;
				if ((num2 & 0xF) >= 4)
				{
					return false;
				}
				BuilderAttribute address;
				// Tables with bit 0x10 set go to pathToken, which is selected by the low nibble of
				// a scan selector; the rest go to captionAvailable.
				if ((num2 & 0x10) != 0)
				{
					num2 &= 0xF;
					if (num2 >= rootContainer)
					{
						rootContainer = num2 + 1;
					}
					address = pathToken[num2];
				}
				else
				{
					num2 &= 0xF;
					if (num2 >= nextGenerator)
					{
						nextGenerator = num2 + 1;
					}
					address = captionAvailable[num2];
				}
				int num3 = 0;
				short num4 = 0;
				for (int i = 1; i <= 16; i++)
				{
					int num5 = CloseSelection();
					address.address[i] = num3;
					address.previousAddress[i] = num4;
					address.outputMap[i] = (short)num5;
					num3 += num5;
					// Builds canonical codes per length. Counts 0, 2, 1 for lengths 1 to 3 give
					// first codes 0, 0 and 4, so the codes are 00, 01 and 100.
					num4 = (short)((num4 + num5) << 1);
				}
				num -= 16;
				for (int i = 0; i < num3; i++)
				{
					address.containerSet[i] = CloseSelection();
				}
				num -= num3;
			}
			return true;
		}

		private bool ResolveLine()
		{
			// The segment length must be 4; the value read next becomes the restart countdown.
			if (DeleteVector() != 4)
			{
				return false;
			}
			sessionEnabled = DeleteVector();
			return true;
		}

		private bool CheckDrive()
		{
			char[] array = new char[5];
			int num = DeleteVector();
			num -= 2;
			if (num >= 5)
			{
				for (int i = 0; i < 5; i++)
				{
					int num2;
					if ((num2 = CloseSelection()) == -1)
					{
						return false;
					}
					array[i] = (char)num2;
				}
				num -= 5;
				// Only records that a JFIF segment was seen, which affects the default conversion
				// choice in ViewDisk.
				if (array[0] == 'J' && array[1] == 'F' && array[2] == 'I' && array[3] == 'F' && array[4] == '\0')
				{
					uriList = true;
				}
			}
			for (; num > 0; num--)
			{
				if (CloseSelection() == -1)
				{
					return false;
				}
			}
			return true;
		}

		private bool CleanStub()
		{
			char[] array = new char[12];
			int num = DeleteVector();
			if (num < 14)
			{
				return false;
			}
			for (int i = 0; i < 12; i++)
			{
				int num2;
				if ((num2 = CloseSelection()) == -1)
				{
					return false;
				}
				array[i] = (char)num2;
			}
			if (new string(array).IndexOf("Adobe") == -1)
			{
				return false;
			}
			// The twelfth identifier byte becomes the conversion flag; any nonzero value turns
			// conversion on.
			parentUrl = array[11];
			versionCount = true;
			// The 14 bytes already consumed are the 2-byte length and the 12 identifier bytes.
			for (int i = 14; i < num; i++)
			{
				if (CloseSelection() == -1)
				{
					return false;
				}
			}
			return true;
		}

		private void FreeNode()
		{
			byte[] array = new byte[64];
			byte[] buffer = new byte[PdfNumberReader.ReadUShort(idList, array) - 2];
			idList.Read(buffer, 0, buffer.Length);
			MemoryStream memoryStream = new MemoryStream(buffer);
			memoryStream.Read(array, 0, 4);
			// Only a segment with this 4-byte identifier followed by a zero 16-bit word is parsed.
			// Its remainder is read as a TIFF structure, and one tag value is kept in captionSet
			// (default 1).
			if (array[0] != 69 || array[1] != 120 || array[2] != 105 || array[3] != 102 || PdfNumberReader.ReadUShort(memoryStream, array) != 0)
			{
				return;
			}
			long position = memoryStream.Position;
			TiffDecoder actionStack = new TiffDecoder();
			actionStack.Initialize(memoryStream, position, false, false);
			DialogDictionary result = null;
			if (actionStack.WorkList[0].TagList.TryGetValue(StubInvoker.nextGenerator, out result))
			{
				captionSet = (int)result.OpenEditor;
			}
		}

		/// <summary>
		/// Expects the end marker after the last band.
		/// </summary>
		private bool GenerateEditor()
		{
			if (UpdateProject() != 217)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Skips to the next marker. Repeated 255 fill bytes are absorbed, and 255 followed by 0 is
		/// data, not a marker. Returns the marker code, or -1 at the end of the stream.
		/// </summary>
		private int UpdateProject()
		{
			int num;
			while (true)
			{
				num = CloseSelection();
				if (num != 255 && num != -1)
				{
					continue;
				}
				while ((num = CloseSelection()) == 255)
				{
				}
				if (num != 0)
				{
					break;
				}
			}
			return num;
		}

		private int DeleteVector()
		{
			int num;
			if ((num = CloseSelection()) == -1)
			{
				return -1;
			}
			int num2;
			if ((num2 = CloseSelection()) == -1)
			{
				return -1;
			}
			// Big-endian: bytes 1 and 44 give 300. Either byte missing gives -1.
			return (num << 8) + num2;
		}

		private int CloseSelection()
		{
			return idList.ReadByte();
		}
	}
}
