using Mivoza.Pdf.Core;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
	internal partial class Toolbox
	{
		static readonly int[] valuesHeader;
		static readonly int[] urlCount;
		static readonly int[] variableHeader;
		static readonly byte[] lastUserData;
		static readonly byte[] nameToken;
		static readonly byte[] dataList;

		internal PdfBlockStream NavigateAssembly()
		{
			PdfBlockStream b = new PdfBlockStream();
			byte[] v = new byte[parentContainer];
			int y = -1;
			for (int ab = 0; ab < previousAddress; ab++)
			{
				// outputMap is the number of rows per strip, and zero means a single strip. A row
				// that maps past the strip list throws.
				int bd = (outputMap != 0) ? ab / outputMap : 0;
				if (bd != y)
				{
					if (bd >= containerSet.Count)
					{
						throw new TiffDecodeException("Missing strip data for TIFF image");
					}
					// Each new strip restarts the input, the run buffers and the bit reader.
					windowEnabled = containerSet[bd];
					keywordsCache = 0;
					fontPosition = windowEnabled.Length;
					bool bk = AllocateControl();
					bool bm = SortGroup(0);
					y = bd;
				}
				bool bo = RemoveContext(v, 0, parentContainer, 0);
				b.Write(v, 0, parentContainer);
			}
			return b;
		}

		internal bool NavigateToolbox()
		{
			return AllocateControl();
		}

		internal bool SortGroup(short address)
		{
			rootData = 0;
			lockDisposed = 0;
			rootNode = 0;
			idHandle = (variableEnabled == 1) ? nameToken : dataList;
			if (lockCollection >= 0)
			{
				// Seeds the reference line with one run spanning the full width and an empty
				// second run. This row with no set bits serves as the reference for the first 2D
				// row.
				activeUserData[lockCollection] = this.address;
				activeUserData[lockCollection + 1] = 0;
			}
			managerCollection = 0;
			return true;
		}

		internal bool RemoveContext(byte[] address, int previousAddress, int outputMap, short containerSet)
		{
			switch (cancelList)
			{
				case TiffCompression.CCITT1D:
					// Rows in this mode are byte-aligned, and OrderStore reads this flag.
					parentWindow = true;
					return OrderStore(address, previousAddress, outputMap);
				case TiffCompression.Group3Fax:
					return ViewMenu(address, previousAddress, outputMap);
				case TiffCompression.Group4Fax:
					return BatchBuildRegistry(address, previousAddress, outputMap);
				default:
					return false;
			}
		}

		internal bool AttachMethod(byte[] address, int previousAddress, int outputMap, short containerSet)
		{
			return RemoveContext(address, previousAddress, outputMap, containerSet);
		}

		internal bool DetachMenu(byte[] address, int previousAddress, int outputMap, short containerSet)
		{
			return RemoveContext(address, previousAddress, outputMap, containerSet);
		}

		/// <summary>
		/// Moves the reference position forward two runs at a time, keeping its colour, until it
		/// passes windowInstance or reaches the width. This is skipped before the first run of a
		/// row.
		/// </summary>
		void ConnectRegistry(ref int address)
		{
			if (propStoreCount != childUrl)
			{
				while (address <= windowInstance && address < this.address)
				{
					address += ReferenceRun(pathMap) + ReferenceRun(pathMap + 1);
					pathMap += 2;
				}
			}
		}

		int RunLimit()
		{
			// In 2D modes the array is split in two halves: the current line starts at managerID
			// and the reference line at lockCollection. A line may use only its own half.
			return (lockCollection >= 0) ? managerID + activeUserData.Length / 2 : activeUserData.Length;
		}

		void CheckRunSpace()
		{
			// Leaves one slot free for the zero-length run that ViewDisk may append.
			if (propStoreCount < 0 || propStoreCount >= RunLimit() - 1)
			{
				throw new TiffDecodeException("Too many runs in CCITT encoded row");
			}
		}

		int ReferenceRun(int index)
		{
			// Reference reads must stay inside the reference half. Corrupt data would otherwise
			// walk into the current line or past the array.
			if (index < lockCollection || index >= lockCollection + activeUserData.Length / 2)
			{
				throw new TiffDecodeException("Invalid reference line in CCITT encoded data");
			}
			return activeUserData[index];
		}

		static void HideImage(ref int address, ref int previousAddress)
		{
			int t = address;
			address = previousAddress;
			previousAddress = t;
		}

		static bool InsertComponent(int address)
		{
			return address % 4 == 0;
		}

		static bool EnableDevice(int address)
		{
			return address % 2 == 0;
		}

		/// <summary>
		/// Fills 1 to 7 bytes at outputMap with containerSet and advances outputMap; any other
		/// count does nothing.
		/// </summary>
		static void NavigateNetwork(int address, byte[] previousAddress, ref int outputMap, byte containerSet)
		{
			if (address <= 7 && address > 0)
			{
				for (int i = address; i > 0; i--)
				{
					previousAddress[outputMap + i - 1] = containerSet;
				}
				outputMap += address;
			}
		}

		/// <summary>
		/// Renders runs into a packed row, most significant bit first. Even-index runs clear bits
		/// and odd-index runs set them. Each run is clamped to the remaining width
		/// (parentContainer, in pixels), and the clamped value is written back. The unsigned
		/// compares also catch negative lengths.
		/// </summary>
		static void ViewDisk(byte[] address, int previousAddress, int[] outputMap, int containerSet, int variableEnabled, int parentContainer)
		{
			// An odd run count is padded with a zero-length run so runs are always handled in
			// pairs. This writes one slot past the end index, which is why CheckRunSpace keeps one
			// entry spare.
			if (((variableEnabled - containerSet) & 1) != 0)
			{
				outputMap[variableEnabled] = 0;
				variableEnabled++;
			}
			int addr = 0;
			while (containerSet < variableEnabled)
			{
				int l = outputMap[containerSet];
				if ((((uint)(addr + l) > (uint)parentContainer) | ((uint)l > (uint)parentContainer)))
				{
					outputMap[containerSet] = parentContainer - addr;
					l = outputMap[containerSet];
				}
				if (l != 0)
				{
					int i1 = previousAddress + (addr >> 3);
					int o1 = addr & 7;
					if (l > 8 - o1)
					{
						if (o1 != 0)
						{
							// Keeps the o1 bits already written in this byte. For example, addr 5
							// gives the mask 255 << 3, so the top five bits stay.
							address[i1] &= (byte)(255 << (8 - o1));
							i1++;
							l -= 8 - o1;
						}
						int r1 = l >> 3;
						if (r1 != 0)
						{
							// Only runs of 8 or more whole bytes take the aligned path. Afterwards
							// r1 is below 4, so NavigateNetwork always receives 0 to 7.
							if (r1 / 4 > 1)
							{
								while (r1 != 0 && !InsertComponent(i1))
								{
									address[i1] = 0;
									i1++;
									r1--;
								}
								int y1 = r1 - r1 % 4;
								r1 -= y1;
								for (int ab = y1 + i1; i1 < ab; i1++)
								{
									address[i1] = 0;
								}
							}
							NavigateNetwork(r1, address, ref i1, (byte)0);
							l &= 7;
						}
						if (l != 0)
						{
							address[i1] &= (byte)(255 >> l);
						}
					}
					else
					{
						address[i1] &= (byte)~(lastUserData[l] >> o1);
					}
					addr += outputMap[containerSet];
				}
				l = outputMap[containerSet + 1];
				if ((((uint)(addr + l) > (uint)parentContainer) | ((uint)l > (uint)parentContainer)))
				{
					outputMap[containerSet + 1] = parentContainer - addr;
					l = outputMap[containerSet + 1];
				}
				if (l != 0)
				{
					int o1 = previousAddress + (addr >> 3);
					int r1 = addr & 7;
					if (l > 8 - r1)
					{
						if (r1 != 0)
						{
							address[o1] |= (byte)(255 >> r1);
							o1++;
							l -= 8 - r1;
						}
						int y1 = l >> 3;
						if (y1 != 0)
						{
							if (y1 / 4 > 1)
							{
								while (y1 != 0 && !InsertComponent(o1))
								{
									address[o1] = 255;
									o1++;
									y1--;
								}
								int ab = y1 - y1 % 4;
								y1 -= ab;
								for (int ac = ab + o1; o1 < ac; o1++)
								{
									address[o1] = 255;
								}
							}
							NavigateNetwork(y1, address, ref o1, (byte)255);
							l &= 7;
						}
						if (l != 0)
						{
							// Sets the top l bits of the byte. For example, l 3 gives 65280 >> 3,
							// whose low byte is 0xE0.
							address[o1] |= (byte)(65280 >> l);
						}
					}
					else
					{
						address[o1] |= (byte)(lastUserData[l] >> r1);
					}
					addr += outputMap[containerSet + 1];
				}
				containerSet += 2;
			}
		}

		bool HideOptions()
		{
			return keywordsCache >= fontPosition;
		}

		int ExtractSolution(int address)
		{
			return lockDisposed & ((1 << address) - 1);
		}

		void ResolveConfig(int address)
		{
			rootData -= address;
			lockDisposed >>= address;
		}

		/// <summary>
		/// Makes at least address bits available by loading one byte through idHandle, so address
		/// must be at most 8. At end of data with some bits left, it reports address bits and the
		/// missing high bits read as zero. It fails only when nothing is buffered.
		/// </summary>
		bool InsertPath(int address)
		{
			if (rootData < address)
			{
				if (HideOptions())
				{
					if (rootData == 0)
					{
						return false;
					}
					rootData = address;
				}
				else
				{
					// Bits are consumed from the low end. Each new byte is mapped through idHandle
					// and placed above the bits still buffered.
					lockDisposed |= idHandle[windowEnabled[keywordsCache]] << rootData;
					keywordsCache++;
					rootData += 8;
				}
			}
			return true;
		}

		/// <summary>
		/// Works like InsertPath but may load two bytes, for the 11- to 13-bit lookups.
		/// </summary>
		bool EditPartition(int address)
		{
			if (rootData < address)
			{
				if (HideOptions())
				{
					if (rootData == 0)
					{
						return false;
					}
					rootData = address;
				}
				else
				{
					lockDisposed |= idHandle[windowEnabled[keywordsCache]] << rootData;
					keywordsCache++;
					rootData += 8;
					if (rootData < address)
					{
						if (HideOptions())
						{
							rootData = address;
						}
						else
						{
							lockDisposed |= idHandle[windowEnabled[keywordsCache]] << rootData;
							keywordsCache++;
							rootData += 8;
						}
					}
				}
			}
			return true;
		}

		bool EnableDialog(out PaneSite address, int previousAddress)
		{
			if (!InsertPath(previousAddress))
			{
				address = default(PaneSite);
				return false;
			}
			address = PaneSite.CloseBitmap(valuesHeader, ExtractSolution(previousAddress));
			// Consumes only the code's own length, which may be shorter than the bits peeked.
			ResolveConfig(address.previousAddress);
			return true;
		}

		bool RemovePlugin(out PaneSite address, int previousAddress, bool outputMap)
		{
			if (!EditPartition(previousAddress))
			{
				address = default(PaneSite);
				return false;
			}
			if (outputMap)
			{
				address = PaneSite.CloseBitmap(variableHeader, ExtractSolution(previousAddress));
			}
			else
			{
				address = PaneSite.CloseBitmap(urlCount, ExtractSolution(previousAddress));
			}
			ResolveConfig(address.previousAddress);
			return true;
		}

		/// <summary>
		/// Synchronises on an end-of-line code. Unless one was already seen (rootNode), it drops
		/// single bits until the next 11 bits are zero. It then skips whole zero bytes and the zero
		/// bits up to and including the first set bit. Returns false if input runs out.
		/// </summary>
		bool DeleteDatabase()
		{
			if (rootNode == 0)
			{
				while (true)
				{
					if (!EditPartition(11))
					{
						return false;
					}
					if (ExtractSolution(11) == 0)
					{
						break;
					}
					ResolveConfig(1);
				}
			}
			while (true)
			{
				if (!InsertPath(8))
				{
					return false;
				}
				if (ExtractSolution(8) != 0)
				{
					while (ExtractSolution(1) == 0)
					{
						ResolveConfig(1);
					}
					ResolveConfig(1);
					rootNode = 0;
					return true;
				}
				ResolveConfig(8);
			}
		}

		bool AllocateControl()
		{
			// Group 3 and Group 4 can decode 2D rows and need a reference line, while 1D uses the
			// whole array.
			bool flag = (cancelList == TiffCompression.Group3Fax | cancelList == TiffCompression.Group4Fax);
			activeUserData = null;
			// The width is rounded up to a multiple of 32 and doubled for 2D modes, so each half
			// holds a line's runs. For example, width 1728 gives b 3456 and an array of 6912 ints.
			// Returns false for zero width or when a size overflows int.
			int b = (address + 31) / 32 * 32;
			if (flag)
			{
				long l = b * 2L;
				if (l > 2147483647L)
				{
					return false;
				}
				b = (int)l;
			}
			if (b == 0 || b * 2L > 2147483647L)
			{
				return false;
			}
			activeUserData = new int[2 * b];
			managerID = 0;
			if (flag)
			{
				lockCollection = b;
			}
			else
			{
				lockCollection = -1;
			}

			if (flag)
			{
				dataEnabled = new byte[parentContainer + 1];
			}
			else
			{
				dataEnabled = null;
			}
			return true;
		}

		bool OrderStore(byte[] address, int previousAddress, int outputMap)
		{
			int y = managerID;
			while (outputMap > 0)
			{
				windowInstance = 0;
				idList = 0;
				propStoreCount = y;
				// On failure the partial row is still rendered before returning false.
				if (ShowPciture("Fax3DecodeRLE"))
				{
					ViewDisk(address, previousAddress, activeUserData, y, propStoreCount, this.address);
					if (parentWindow)
					{
						// This equals rootData & 7. It drops the leftover bits of the current
						// input byte so each 1D row starts byte-aligned; with 13 bits buffered, 5
						// are dropped.
						int dx = rootData - (rootData & ~7);
						ResolveConfig(dx);
					}
					previousAddress += parentContainer;
					outputMap -= parentContainer;
					managerCollection++;
				}
				else
				{
					ViewDisk(address, previousAddress, activeUserData, y, propStoreCount, this.address);
					return false;
				}
			}
			return true;
		}

		bool InsertProcess(byte[] address, int previousAddress, int outputMap)
		{
			childUrl = managerID;
			while (outputMap > 0)
			{
				windowInstance = 0;
				idList = 0;
				propStoreCount = childUrl;
				if (!DeleteDatabase())
				{
					NavigateFile("Fax3Decode1D");
					ViewDisk(address, previousAddress, activeUserData, childUrl, propStoreCount, this.address);
					return false;
				}
				if (!ShowPciture("Fax3Decode1D"))
				{
					ViewDisk(address, previousAddress, activeUserData, childUrl, propStoreCount, this.address);
					return false;
				}
				ViewDisk(address, previousAddress, activeUserData, childUrl, propStoreCount, this.address);
				previousAddress += parentContainer;
				outputMap -= parentContainer;
				managerCollection++;
			}
			return true;
		}

		bool ViewMenu(byte[] address, int previousAddress, int outputMap)
		{
			while (outputMap > 0)
			{
				windowInstance = 0;
				idList = 0;
				propStoreCount = managerID;
				childUrl = managerID;
				bool flag = false;
				if (!DeleteDatabase())
				{
					flag = true;
				}
				if (!flag)
				{
					if (!InsertPath(1))
					{
						flag = true;
					}
				}
				if (!flag)
				{
					int f = ExtractSolution(1);
					ResolveConfig(1);
					pathMap = lockCollection;
					// The first reference run gives the starting reference position.
					int b = activeUserData[pathMap];
					pathMap++;
					bool flag2 = false;
					// The tag bit after the end-of-line code selects a 1D row (1) or a 2D row (0).
					if (f != 0)
					{
						flag2 = ShowPciture("Fax3Decode2D");
					}
					else
					{
						flag2 = SearchPlugin("Fax3Decode2D", b);
					}
					if (flag2)
					{
						ViewDisk(address, previousAddress, activeUserData, childUrl, propStoreCount, this.address);
						SplitLine(0);
						// Swaps the halves, so the row just decoded becomes the reference line for
						// the next one.
						HideImage(ref managerID, ref lockCollection);
						previousAddress += parentContainer;
						outputMap -= parentContainer;
						managerCollection++;
						continue;
					}
				}
				else
				{
					NavigateFile("Fax3Decode2D");
				}
				ViewDisk(address, previousAddress, activeUserData, childUrl, propStoreCount, this.address);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Appends a run made of the pending make-up total plus address. Only address moves
		/// windowInstance, because the make-up parts were already added to it.
		/// </summary>
		void SplitLine(int address)
		{
			CheckRunSpace();
			activeUserData[propStoreCount] = idList + address;
			propStoreCount++;
			windowInstance += address;
			idList = 0;
		}

		/// <summary>
		/// Trims or pads the row so its runs sum exactly to the width. When padding, an empty run
		/// is added first if needed, so the filler lands at an even index.
		/// </summary>
		void NavigateFile(string address)
		{
			if (idList != 0)
			{
				SplitLine(0);
			}
			if (windowInstance != this.address)
			{
				while (windowInstance > this.address && propStoreCount > childUrl)
				{
					propStoreCount--;
					windowInstance -= activeUserData[propStoreCount];
				}
				if (windowInstance < this.address)
				{
					if (windowInstance < 0)
					{
						windowInstance = 0;
					}
					if (((propStoreCount - childUrl) & 1) != 0)
					{
						SplitLine(0);
					}
					SplitLine(this.address - windowInstance);
				}
				else if (windowInstance > this.address)
				{
					SplitLine(this.address);
					SplitLine(0);
				}
			}
		}

		void PublishOutline(string address)
		{
			NavigateFile(address);
		}

		/// <summary>
		/// Decodes one 1D row, alternating the 12-bit table for even-index runs and the 13-bit
		/// table for odd ones. States 7 and 8 end a run, 9, 10 and 11 add to it, and 12 marks an
		/// end-of-line code. Any other state ends the row. Returns false only when input runs out,
		/// and NavigateFile always completes the row.
		/// </summary>
		bool ShowPciture(string address)
		{
			while (true)
			{
				PaneSite site;
				if (!RemovePlugin(out site, 12, false))
				{
					NavigateFile(address);
					return false;
				}
				bool flag = false;
				switch (site.address)
				{
					case 12:
						rootNode = 1;
						NavigateFile(address);
						return true;
					case 7:
						SplitLine(site.outputMap);
						flag = true;
						break;
					case 9:
					case 11:
						windowInstance += site.outputMap;
						idList += site.outputMap;
						break;
					default:
						NavigateFile(address);
						return true;
				}
				if (flag)
				{
					if (windowInstance >= this.address)
					{
						NavigateFile(address);
						return true;
					}
					bool flag2;
					do
					{
						if (!RemovePlugin(out site, 13, true))
						{
							NavigateFile(address);
							return false;
						}
						flag2 = false;
						switch (site.address)
						{
							case 12:
								rootNode = 1;
								NavigateFile(address);
								return true;
							case 8:
								SplitLine(site.outputMap);
								flag2 = true;
								break;
							case 10:
							case 11:
								windowInstance += site.outputMap;
								idList += site.outputMap;
								break;
							default:
								NavigateFile(address);
								return true;
						}
					}
					while (!flag2);
					if (windowInstance >= this.address)
					{
						NavigateFile(address);
						return true;
					}
					// A pair of empty runs carries no pixels, and dropping it keeps such codes
					// from filling the run array. This pass appended two runs, so both indices are
					// valid.
					if (activeUserData[propStoreCount - 1] == 0)
					{
						if (activeUserData[propStoreCount - 2] == 0)
						{
							propStoreCount -= 2;
						}
					}
				}
			}
		}

		/// <summary>
		/// Decodes one 2D row against the reference line. previousAddress holds the reference
		/// position and pathMap indexes the next reference run, so every reference read advances
		/// pathMap and keeps the colours in step.
		/// </summary>
		bool SearchPlugin(string address, int previousAddress)
		{
			bool ret = false;
			while (windowInstance < this.address && !ret)
			{
				PaneSite site;
				if (!EnableDialog(out site, 7))
				{
					PublishOutline(address);
					return false;
				}
				int f = site.address;
				switch (f)
				{
					// Moves the position to the end of the next reference pair without ending the
					// run; the skipped length stays pending in idList.
					case 1:
						ConnectRegistry(ref previousAddress);
						previousAddress += ReferenceRun(pathMap);
						pathMap++;
						idList += previousAddress - windowInstance;
						windowInstance = previousAddress;
						previousAddress += ReferenceRun(pathMap);
						pathMap++;
						break;
					case 2:
						// Two runs follow. The first uses the table that matches the parity of the
						// next run index.
						if (((propStoreCount - childUrl) & 1) != 0)
						{
							bool flag2;
							do
							{
								if (!RemovePlugin(out site, 13, true))
								{
									PublishOutline(address);
									return false;
								}
								flag2 = false;
								switch (site.address)
								{
									case 8:
										SplitLine(site.outputMap);
										flag2 = true;
										break;
									case 10:
									case 11:
										windowInstance += site.outputMap;
										idList += site.outputMap;
										break;
									default:
										ret = true;
										break;
								}
							}
							while (!(flag2 | ret));
							if (ret)
							{
								break;
							}
							bool flag3;
							do
							{
								if (!RemovePlugin(out site, 12, false))
								{
									PublishOutline(address);
									return false;
								}
								flag3 = false;
								switch (site.address)
								{
									case 7:
										SplitLine(site.outputMap);
										flag3 = true;
										break;
									case 9:
									case 11:
										windowInstance += site.outputMap;
										idList += site.outputMap;
										break;
									default:
										ret = true;
										break;
								}
							}
							while (!(flag3 | ret));
						}
						else
						{
							bool flag4;
							do
							{
								if (!RemovePlugin(out site, 12, false))
								{
									PublishOutline(address);
									return false;
								}
								flag4 = false;
								switch (site.address)
								{
									case 7:
										SplitLine(site.outputMap);
										flag4 = true;
										break;
									case 9:
									case 11:
										windowInstance += site.outputMap;
										idList += site.outputMap;
										break;
									default:
										ret = true;
										break;
								}
							}
							while (!(flag4 | ret));
							if (ret)
							{
								break;
							}
							bool flag5;
							do
							{
								if (!RemovePlugin(out site, 13, true))
								{
									PublishOutline(address);
									return false;
								}
								flag5 = false;
								switch (site.address)
								{
									case 8:
										SplitLine(site.outputMap);
										flag5 = true;
										break;
									case 10:
									case 11:
										windowInstance += site.outputMap;
										idList += site.outputMap;
										break;
									default:
										ret = true;
										break;
								}
							}
							while (!(flag5 | ret));
						}
						if (!ret)
						{
							ConnectRegistry(ref previousAddress);
						}
						break;
					case 3:
						ConnectRegistry(ref previousAddress);
						SplitLine(previousAddress - windowInstance);
						previousAddress += ReferenceRun(pathMap);
						pathMap++;
						break;
					case 4:
						ConnectRegistry(ref previousAddress);
						SplitLine(previousAddress - windowInstance + site.outputMap);
						previousAddress += ReferenceRun(pathMap);
						pathMap++;
						break;
					case 5:
						ConnectRegistry(ref previousAddress);
						SplitLine(previousAddress - windowInstance - site.outputMap);
						// Steps the reference position back by one run, since the new run ends
						// left of it.
						pathMap--;
						previousAddress -= ReferenceRun(pathMap);
						break;
					case 6:
						CheckRunSpace();
						activeUserData[propStoreCount] = this.address - windowInstance;
						propStoreCount++;
						ret = true;
						break;
					case 12:
						CheckRunSpace();
						activeUserData[propStoreCount] = this.address - windowInstance;
						propStoreCount++;
						// After an end-of-line code, four more bits are consumed and rootNode is
						// set so the caller sees the line end.
						if (!InsertPath(4))
						{
							PublishOutline(address);
							return false;
						}
						int s = ExtractSolution(4);
						ResolveConfig(4);
						rootNode = 1;
						ret = true;
						break;
					default:
						ret = true;
						break;
				}
			}
			// A pending pass length is closed here. If the row is still short, a zero bit leaves
			// it for NavigateFile to finish, and a one bit is consumed first.
			if (!ret && idList != 0)
			{
				if (idList + windowInstance < this.address)
				{
					if (!InsertPath(1))
					{
						PublishOutline(address);
						return false;
					}
					if (ExtractSolution(1) == 0)
					{
						ret = true;
					}
					if (!ret)
					{
						ResolveConfig(1);
					}
				}
				if (!ret)
				{
					SplitLine(0);
				}
			}
			NavigateFile(address);
			return true;
		}

		bool BatchBuildRegistry(byte[] address, int previousAddress, int outputMap)
		{
			while (outputMap > 0)
			{
				windowInstance = 0;
				idList = 0;
				childUrl = managerID;
				propStoreCount = managerID;
				pathMap = lockCollection;
				int b = activeUserData[pathMap];
				pathMap++;
				bool flag = SearchPlugin("Fax4Decode", b);
				// In Group 4 an end-of-line code stops decoding, and this method returns false.
				if (flag && rootNode != 0)
				{
					flag = false;
				}
				if (flag)
				{
					ViewDisk(address, previousAddress, activeUserData, childUrl, propStoreCount, this.address);
					SplitLine(0);
					HideImage(ref managerID, ref lockCollection);
					previousAddress += parentContainer;
					outputMap -= parentContainer;
					managerCollection++;
				}
				else
				{
					EditPartition(13);
					ResolveConfig(13);
					ViewDisk(address, previousAddress, activeUserData, childUrl, propStoreCount, this.address);
					return false;
				}
			}
			return true;
		}

		struct PaneSite
		{
			internal byte address;
			internal byte previousAddress;
			internal int outputMap;
			internal PaneSite(byte address, byte previousAddress, int outputMap)
			{
				this.address = address;
				this.previousAddress = previousAddress;
				this.outputMap = outputMap;
			}

			/// <summary>
			/// Tables hold three ints per entry: a state code, a code length in bits and a run
			/// length. A peeked value of 5 reads entries 15, 16 and 17.
			/// </summary>
			internal static PaneSite CloseBitmap(int[] address, int previousAddress)
			{
				int a = previousAddress * 3;
				return new PaneSite((byte)address[a], (byte)address[a + 1], address[a + 2]);
			}
		}

		enum NodeTable
		{
			address,
			previousAddress,
			outputMap,
			containerSet
		}
	}
}
