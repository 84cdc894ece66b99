/*
 * Decodes an image codestream read from a Stream, using the chain of stages named in its exception
 * messages: header, bit stream reader, entropy decoder, ROI de-scaler, dequantizer and inverse
 * wavelet transform, with an optional colour-space chain on top. CloseBitmap builds that chain
 * only to report width, height and component count. AddDialog also walks every tile and row,
 * turning samples into 8-bit interleaved pixels written into a PdfStream. Both methods take their
 * option table from CloneBuilder and stamp startTime, which ListMemory compares with endTime.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Holds only the timing pair, so one instance can decode several streams, but ListMemory
	/// reflects the most recent call to set the times.
	/// </summary>
	internal class DirectoryAttribute
	{
		/// <summary>
		/// Both times start at the same tick value, so ListMemory reads zero until a decode sets
		/// them.
		/// </summary>
		private DateTime startTime = new DateTime(100L);

		private DateTime endTime = new DateTime(100L);

		/// <summary>
		/// Only the four-argument AddDialog sets endTime, after its last row is written;
		/// CloseBitmap sets startTime alone.
		/// </summary>
		internal TimeSpan ListMemory
		{
			get
			{
				return endTime - startTime;
			}
		}

		/// <summary>
		/// Builds the same decoder chain as AddDialog but reads no tile data, so it yields only the
		/// image size and component count.
		/// </summary>
		internal void CloseBitmap(Stream stream, out int width, out int height, out int components)
		{
			this.startTime = DateTime.Now;
			XmlFileSet fileSet = new ProjectQueue(stream);
			SolutionType defaults = new SolutionType(CloneBuilder());
			StubOptions commandLineParser = new StubOptions(fileSet);
			// OpenEditor runs before address is read, and the file set gets CloneBuilder's value
			// before ConditionService reads from it.
			commandLineParser.OpenEditor();
			if (commandLineParser.address)
			{
				fileSet.SearchWindow(commandLineParser.CloneBuilder);
			}
			PcitureFactory bytes = new PcitureFactory();
			ConditionService codingOptsRead;
			try
			{
				codingOptsRead = new ConditionService(fileSet, defaults, bytes);
			}
			catch (IOException exception)
			{
				throw new System.Exception("Codestream too short or bad header, unable to decode.", exception);
			}
			int numTiles = codingOptsRead.NavigateAssembly;
			TemplateResolver decParamRead = codingOptsRead.RemoveContext;
			// One entry per tile, filled from AllocateControl; zero tiles gives an empty array,
			// which the dequantizer stage still receives.
			int[] quantParamRead = new int[numTiles];
			for (int tile = 0; tile < numTiles; tile++)
			{
				quantParamRead[tile] = codingOptsRead.AllocateControl(tile);
			}
			ActionInvoker decSpec;
			try
			{
				decSpec = ActionInvoker.LoadDeployment(fileSet, codingOptsRead, defaults, decParamRead, false, bytes);
			}
			catch (IOException exception)
			{
				throw new System.Exception("Error while reading bit stream header or parsing packets.", exception);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate bit stream reader.", exception);
			}
			DiskSerializer entropyDecoder;
			try
			{
				entropyDecoder = codingOptsRead.NavigateNetwork(decSpec, defaults);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate entropy decoder.", exception);
			}
			IconSettings channelGain;
			try
			{
				channelGain = codingOptsRead.InsertPath(entropyDecoder, defaults, decParamRead);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate roi de-scaler.", exception);
			}
			MenuAttribute dequantizer;
			try
			{
				dequantizer = codingOptsRead.ViewMenu(channelGain, quantParamRead, decParamRead);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate dequantizer.", exception);
			}
			ConnectionResolver wtDecoder;
			try
			{
				wtDecoder = ConnectionResolver.HideBookmark(dequantizer, decParamRead);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate inverse wavelet transform.", exception);
			}
			int mct = decSpec.RemoveConnection;
			// The value from decSpec has to be on wtDecoder before FileSerializer wraps it.
			wtDecoder.RegisterDomain = mct;
			FileSerializer headerDecoder = new FileSerializer(wtDecoder, 0);
			ConfigSite imgReader = new ConfigSite(headerDecoder, decParamRead, quantParamRead, defaults);
			MenuItemResolver pl = imgReader;
			if (commandLineParser.address)
			{
				// The colour-space chain runs only when address is set and the "nocolorspace"
				// option reads "Off", its CloneBuilder default; each of the four stages wraps the
				// previous one's output.
				if (defaults.CloseBitmap("nocolorspace").Equals("Off"))
				{
					try
					{
						VectorLayout colorSpace = new VectorLayout(fileSet, codingOptsRead, defaults);
						MenuItemResolver instance = codingOptsRead.HideOptions(imgReader, colorSpace);
						MenuItemResolver instance2 = codingOptsRead.ResolveConfig(instance, colorSpace);
						MenuItemResolver instance3 = codingOptsRead.ExtractSolution(instance2, colorSpace);
						pl = codingOptsRead.ViewDisk(instance3, colorSpace);
					}
					catch (System.Exception)
					{
						throw new System.Exception();
					}
				}
			}
			MenuItemResolver reader = pl;
			// If ViewDisk returns null, the uncoloured reader is used.
			if (pl == null)
			{
				reader = imgReader;
			}
			width = reader.OrderDialog;
			height = reader.FormatAddin;
			components = reader.RebuildFile;
		}

		/// <summary>
		/// Supplies a fresh PdfBlockStream as output, so the cast back on return holds.
		/// </summary>
		internal PdfBlockStream AddDialog(Stream stream, ref int width, ref int height)
		{
			PdfStream blockStream = new PdfBlockStream();
			AddDialog(stream, blockStream, ref width, ref height);
			return (PdfBlockStream)blockStream;
		}

		internal void AddDialog(Stream stream, PdfStream output, ref int width, ref int height)
		{
			this.startTime = DateTime.Now;
			XmlFileSet fileSet = new ProjectQueue(stream);
			SolutionType defaults = new SolutionType(CloneBuilder());
			StubOptions commandLineParser = new StubOptions(fileSet);
			commandLineParser.OpenEditor();
			if (commandLineParser.address)
			{
				fileSet.SearchWindow(commandLineParser.CloneBuilder);
			}
			PcitureFactory bytes = new PcitureFactory();
			ConditionService codingOptsRead;
			try
			{
				codingOptsRead = new ConditionService(fileSet, defaults, bytes);
			}
			catch (IOException exception)
			{
				throw new System.Exception("Codestream too short or bad header, unable to decode.", exception);
			}
			int numTiles = codingOptsRead.NavigateAssembly;
			TemplateResolver decParamRead = codingOptsRead.RemoveContext;
			int[] quantParamRead = new int[numTiles];
			for (int tile = 0; tile < numTiles; tile++)
			{
				quantParamRead[tile] = codingOptsRead.AllocateControl(tile);
			}
			ActionInvoker decSpec;
			try
			{
				decSpec = ActionInvoker.LoadDeployment(fileSet, codingOptsRead, defaults, decParamRead, false, bytes);
			}
			catch (IOException exception)
			{
				throw new System.Exception("Error while reading bit stream header or parsing packets.", exception);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate bit stream reader.", exception);
			}
			DiskSerializer entropyDecoder;
			try
			{
				entropyDecoder = codingOptsRead.NavigateNetwork(decSpec, defaults);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate entropy decoder.", exception);
			}
			IconSettings channelGain;
			try
			{
				channelGain = codingOptsRead.InsertPath(entropyDecoder, defaults, decParamRead);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate roi de-scaler.", exception);
			}
			MenuAttribute dequantizer;
			try
			{
				dequantizer = codingOptsRead.ViewMenu(channelGain, quantParamRead, decParamRead);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate dequantizer.", exception);
			}
			ConnectionResolver wtDecoder;
			try
			{
				wtDecoder = ConnectionResolver.HideBookmark(dequantizer, decParamRead);
			}
			catch (ArgumentException exception)
			{
				throw new System.Exception("Cannot instantiate inverse wavelet transform.", exception);
			}
			int mct = decSpec.RemoveConnection;
			wtDecoder.RegisterDomain = mct;
			FileSerializer headerDecoder = new FileSerializer(wtDecoder, 0);
			ConfigSite imgReader = new ConfigSite(headerDecoder, decParamRead, quantParamRead, defaults);
			MenuItemResolver resolver = imgReader;
			if (commandLineParser.address)
			{
				if (defaults.CloseBitmap("nocolorspace").Equals("Off"))
				{
					try
					{
						VectorLayout colorSpace = new VectorLayout(fileSet, codingOptsRead, defaults);
						MenuItemResolver instance = codingOptsRead.HideOptions(imgReader, colorSpace);
						MenuItemResolver instance2 = codingOptsRead.ResolveConfig(instance, colorSpace);
						MenuItemResolver instance3 = codingOptsRead.ExtractSolution(instance2, colorSpace);
						resolver = codingOptsRead.ViewDisk(instance3, colorSpace);
					}
					catch (System.Exception)
					{
						throw new System.Exception();
					}
				}
			}
			MenuItemResolver reader = resolver;
			if (resolver == null)
			{
				reader = imgReader;
			}
			int componentCount = reader.RebuildFile;
			int pixelSize = componentCount;
			// Row size in bytes is width times components; for 640 by 480 with 3 components that
			// is 1920 bytes per row and 921600 in total. Checked arithmetic throws
			// OverflowException rather than wrapping.
			int rowSize = checked(reader.OrderDialog * pixelSize);
			output.SetLength(checked((long)rowSize * reader.FormatAddin));
			width = reader.OrderDialog;
			height = reader.FormatAddin;
			// The grid is walked row by row (i over previousAddress, j over address), so tileIndex
			// counts tiles in row-major order and matches the index passed to OpenPartition and
			// ListFunction.
			PackageManager xTile = reader.DisposeWindow(null);
			int tileIndex = 0;
			for (int i = 0; i < xTile.previousAddress; i++)
			{
				for (int j = 0; j < xTile.address; j++)
				{
					reader.SaveBookmark(j, i);
					int tileHeight = reader.OpenPartition(tileIndex, 0);
					int tileWidth = reader.ListFunction(tileIndex, 0);
					// Start position of the tile in output pixels, taken from component 0: for
					// example 100 minus ceil(10 / 2) gives 95. tileY follows the same pattern
					// vertically.
					int tileX = reader.PublishTextFile(0) - (int)Math.Ceiling((float)reader.SplitDevice / (float)reader.UncheckClient(0));
					int tileY = reader.IncreaseDisk(0) - (int)Math.Ceiling((float)reader.FindWindow / (float)reader.EnableDeployment(0));
					StubTable[] blocks = new StubTable[componentCount];
					int[] levelShift = new int[componentCount];
					int[] maxValue = new int[componentCount];
					int[] fractionBits = new int[componentCount];
					int component;
					for (component = 0; component < componentCount; component++)
					{
						blocks[component] = new StubTable();
						// Shift binds looser than subtraction, so this is 1 << (depth - 1); a
						// depth of 8 gives a level shift of 128 and a maximum of 255.
						levelShift[component] = 1 << reader.FindReference(0) - 1;
						maxValue[component] = (1 << reader.FindReference(0)) - 1;
						fractionBits[component] = reader.AttachFunction(0);
					}
					byte[] line = new byte[tileWidth * pixelSize];
					for (int k = 0; k < tileHeight; k++)
					{
						// Each block is set up for one row k, the full tile width and a height of
						// 1, then filled by RebuildLine for its component.
						component = componentCount;
						while (component > 0)
						{
							component--;
							blocks[component].uriList = 0;
							blocks[component].versionCount = k;
							blocks[component].parentContainer = tileWidth;
							blocks[component].variableEnabled = 1;
							StoreScope lineStoreScope = reader.RebuildLine(blocks[component], component);
						}
						int[] offsets = new int[componentCount];
						for (int index = componentCount - 1; index >= 0; index--)
						{
							// idHandle is where the row starts inside currentName; adding
							// tileWidth - 1 points at the last sample, because x runs from right
							// to left and each offset drops by one per pixel.
							offsets[index] = blocks[index].idHandle + tileWidth - 1;
						}
						int x = tileWidth - 1;
						while (x >= 0)
						{
							int[] samples = new int[componentCount];
							int channel = componentCount - 1;
							while (channel >= 0)
							{
								// Fraction bits are shifted out and the level shift added back,
								// then the result is clamped to 0 through maxValue.
								samples[channel] = (blocks[channel].currentName[offsets[channel]--] >> fractionBits[channel]) + levelShift[channel];
								samples[channel] = ((samples[channel] >= 0) ? ((samples[channel] > maxValue[channel]) ? maxValue[channel] : samples[channel]) : 0);
								if (reader.FindReference(channel) != 8)
								{
									// A depth other than 8 is rescaled to 0..255: at depth 12,
									// 4095 / 4096 * 255 rounds to 255.
									samples[channel] = (int)Math.Round((double)samples[channel] / Math.Pow(2.0, reader.FindReference(channel)) * 255.0);
								}
								channel--;
							}
							int position = x * pixelSize;
							// For component counts other than 1, 3 or 4 nothing is written, so the
							// row stays zero-filled.
							switch (componentCount)
							{
							case 1:
								line[position] = (byte)samples[0];
								break;
							case 3:
								line[position] = (byte)samples[0];
								line[position + 1] = (byte)samples[1];
								line[position + 2] = (byte)samples[2];
								break;
							case 4:
								line[position] = (byte)samples[0];
								line[position + 1] = (byte)samples[1];
								line[position + 2] = (byte)samples[2];
								line[position + 3] = (byte)samples[3];
								break;
							}
							x--;
						}
						int offset = checked((tileY + k) * rowSize + tileX * pixelSize);
						// A row that would start before the buffer or run past its end is skipped
						// rather than written, so tiles overhanging the image size are dropped row
						// by row.
						if (offset >= 0 && (long)offset + line.Length <= output.Length)
						{
							output.Position = offset;
							output.Write(line, 0, line.Length);
						}
					}
					tileIndex++;
				}
			}
			this.endTime = DateTime.Now;
		}

		/// <summary>
		/// Builds the option table passed to SolutionType; keys mapped to null are still present.
		/// AddDialog and CloseBitmap read "nocolorspace" from it.
		/// </summary>
		internal SolutionType CloneBuilder()
		{
			return new SolutionType
			{
				{
					"Cverber",
					"on"
				},
				{
					"Cer",
					"on"
				},
				{
					"Rno_roi",
					null
				},
				{
					"IcolorSpacedebug",
					null
				},
				{
					"res",
					"5"
				},
				{
					"rate",
					"-1"
				},
				{
					"nbytes",
					"-1"
				},
				{
					"parsing",
					"on"
				},
				{
					"ncb_quit",
					"-1"
				},
				{
					"l_quit",
					"-1"
				},
				{
					"poc_quit",
					"Off"
				},
				{
					"m_quit",
					"-1"
				},
				{
					"one_tp",
					"Off"
				},
				{
					"comp_transf",
					"on"
				},
				{
					"cdstr_info",
					"Off"
				},
				{
					"nocolorspace",
					"Off"
				},
				{
					"colorspace_debug",
					"Off"
				}
			};
		}
	}
	}
