/*
 * Decodes CCITT bilevel data (modified Huffman, Group 3 and Group 4) strip by strip into packed
 * one-bit rows. Decode walks the image rows and switches strips every rowsPerStrip rows; each
 * switch reallocates the run arrays and resets the bit reader. Each row is first decoded into
 * alternating white and black run lengths in runs, then FillRuns paints them into bytes, white as
 * 0 bits and black as 1 bits. In 2D modes runs holds two halves, the row being decoded and the
 * reference row above it, and their roles swap after each finished row.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
	internal partial class TiffFaxDecoder
	{
		/// <summary>
		/// The code tables are flat triples of state, bit length and value, indexed by the peeked
		/// code bits through CodeTableEntry.FromTable.
		/// </summary>
		static readonly int[] modeCodeTable;
		static readonly int[] whiteCodeTable;
		static readonly int[] blackCodeTable;
		/// <summary>
		/// Indexed by a run length of at most 8 in FillRuns, then shifted to the bit offset to
		/// build a partial-byte mask.
		/// </summary>
		static readonly byte[] leftBitMasks;
		/// <summary>
		/// One of these two tables is chosen per strip by fill order and maps every strip byte
		/// before it enters the bit buffer.
		/// </summary>
		static readonly byte[] bitReverseTable;
		static readonly byte[] identityBitTable;

		internal PdfBlockStream Decode()
		{
			PdfBlockStream b = new PdfBlockStream();
			byte[] v = new byte[rowBytes];
			// y holds the index of the strip currently loaded; -1 forces a load on the first row.
			int y = -1;
			for (int ab = 0; ab < height; ab++)
			{
				// Each strip holds rowsPerStrip rows, so with 8 rows per strip, row 17 reads strip
				// 2. A value of 0 puts every row in strip 0.
				int bd = (rowsPerStrip != 0) ? ab / rowsPerStrip : 0;
				if (bd != y)
				{
					if (bd >= strips.Count)
					{
						throw new TiffDecodeException("Missing strip data for TIFF image");
					}
					stripData = strips[bd];
					stripPosition = 0;
					stripLength = stripData.Length;
					// Reallocating and reseeding per strip means a 2D row never references a row
					// from an earlier strip.
					AllocateRuns();
					BeginStrip(0);
					y = bd;
				}
				// The row is written even when decoding fails, with the runs decoded so far
				// painted over the reused buffer.
				DecodeRows(v, 0, rowBytes, 0);
				b.Write(v, 0, rowBytes);
			}
			return b;
		}

		internal bool Setup()
		{
			return AllocateRuns();
		}

		internal bool BeginStrip(short address)
		{
			// Bits are kept least-significant first in bitBuffer, with bitCount of them valid.
			// Clearing both drops any bits left over from the previous strip.
			bitCount = 0;
			bitBuffer = 0;
			eolFound = 0;
			// Fill order 1 maps bytes through bitReverseTable; any other value uses
			// identityBitTable.
			bitOrderTable = (fillOrder == 1) ? bitReverseTable : identityBitTable;
			// In 2D modes the reference line is seeded as one white run of the full width followed
			// by an empty black run, which is an all-white line above the first row.
			if (referenceRunsStart >= 0)
			{
				runs[referenceRunsStart] = this.width;
				runs[referenceRunsStart + 1] = 0;
			}
			rowCount = 0;
			return true;
		}

		internal bool DecodeRows(byte[] buffer, int offset, int count, short containerSet)
		{
			// CCITT1D rows are byte-aligned. Group 3 goes through Decode2D, which reads an EOL and
			// a one-bit 1D/2D tag before each row. Other compressions produce nothing and return
			// false.
			switch (compression)
			{
				case TiffCompression.CCITT1D:
					byteAlignRows = true;
					return DecodeRle(buffer, offset, count);
				case TiffCompression.Group3Fax:
					return Decode2D(buffer, offset, count);
				case TiffCompression.Group4Fax:
					return DecodeGroup4(buffer, offset, count);
				default:
					return false;
			}
		}

		internal bool AttachMethod(byte[] buffer, int offset, int count, short containerSet)
		{
			return DecodeRows(buffer, offset, count, containerSet);
		}

		internal bool DetachMenu(byte[] buffer, int offset, int count, short containerSet)
		{
			return DecodeRows(buffer, offset, count, containerSet);
		}

		void AdvanceB1(ref int b1)
		{
			// At the start of a row, b1 is already the first change on the reference line.
			// Otherwise b1 moves forward one white-black pair at a time, keeping its colour, until
			// it lies past the current position or reaches the width.
			if (runIndex != rowRunsStart)
			{
				while (b1 <= rowPosition && b1 < this.width)
				{
					b1 += ReferenceRun(referenceRunIndex) + ReferenceRun(referenceRunIndex + 1);
					referenceRunIndex += 2;
				}
			}
		}

		int RunLimit()
		{
			// With a reference half present, a row may use only the half starting at
			// currentRunsStart. In 1D modes it may use the whole array.
			return (referenceRunsStart >= 0) ? currentRunsStart + runs.Length / 2 : runs.Length;
		}

		void CheckRunSpace()
		{
			// One slot is always kept free because FillRuns may append a zero run at runEnd to
			// make the count even.
			if (runIndex < 0 || runIndex >= RunLimit() - 1)
			{
				throw new TiffDecodeException("Too many runs in CCITT encoded row");
			}
		}

		int ReferenceRun(int index)
		{
			// Reads are confined to the reference half, so corrupt codes cannot walk into the row
			// being decoded.
			if (index < referenceRunsStart || index >= referenceRunsStart + runs.Length / 2)
			{
				throw new TiffDecodeException("Invalid reference line in CCITT encoded data");
			}
			return runs[index];
		}

		static void Swap(ref int first, ref int second)
		{
			int t = first;
			first = second;
			second = t;
		}

		static bool IsMultipleOf4(int value)
		{
			return value % 4 == 0;
		}

		static bool IsEven(int value)
		{
			return value % 2 == 0;
		}

		static void FillBytes(int count, byte[] buffer, ref int offset, byte value)
		{
			// Handles only 1 to 7 bytes, and FillRuns always reduces the count to that range
			// first. Bytes are written from last to first, then offset moves past them.
			if (count <= 7 && count > 0)
			{
				for (int i = count; i > 0; i--)
				{
					buffer[offset + i - 1] = value;
				}
				offset += count;
			}
		}

		static void FillRuns(byte[] buffer, int offset, int[] runLengths, int runStart, int runEnd, int rowWidth)
		{
			// Runs are consumed as white-black pairs, so an odd count gets a zero-length black run
			// appended.
			if (((runEnd - runStart) & 1) != 0)
			{
				runLengths[runEnd] = 0;
				runEnd++;
			}
			int addr = 0;
			while (runStart < runEnd)
			{
				int l = runLengths[runStart];
				// Lengths are clamped so a run never extends past the row, and the unsigned
				// compare also catches negative values. For example, with width 100 and addr 90, a
				// run of 20 is cut to 10.
				if ((((uint)(addr + l) > (uint)rowWidth) | ((uint)l > (uint)rowWidth)))
				{
					runLengths[runStart] = rowWidth - addr;
					l = runLengths[runStart];
				}
				if (l != 0)
				{
					// Output bits are most-significant first: i1 is the byte holding bit addr and
					// o1 is the bit offset inside that byte.
					int i1 = offset + (addr >> 3);
					int o1 = addr & 7;
					if (l > 8 - o1)
					{
						if (o1 != 0)
						{
							// Keeps the o1 bits already painted at the top of the first byte and
							// clears the rest.
							buffer[i1] &= (byte)(255 << (8 - o1));
							i1++;
							l -= 8 - o1;
						}
						int r1 = l >> 3;
						if (r1 != 0)
						{
							// With at least 8 whole bytes, single bytes are cleared until i1 is a
							// multiple of 4, then a multiple-of-4 block is cleared, leaving fewer
							// than 4 bytes for FillBytes.
							if (r1 / 4 > 1)
							{
								while (r1 != 0 && !IsMultipleOf4(i1))
								{
									buffer[i1] = 0;
									i1++;
									r1--;
								}
								int y1 = r1 - r1 % 4;
								r1 -= y1;
								for (int ab = y1 + i1; i1 < ab; i1++)
								{
									buffer[i1] = 0;
								}
							}
							FillBytes(r1, buffer, ref i1, (byte)0);
							l &= 7;
						}
						if (l != 0)
						{
							// Clears the top l bits of the final partial byte.
							buffer[i1] &= (byte)(255 >> l);
						}
					}
					else
					{
						// The run fits inside one byte, so only its l bits starting at bit offset
						// o1 are cleared.
						buffer[i1] &= (byte)~(leftBitMasks[l] >> o1);
					}
					addr += runLengths[runStart];
				}
				l = runLengths[runStart + 1];
				if ((((uint)(addr + l) > (uint)rowWidth) | ((uint)l > (uint)rowWidth)))
				{
					runLengths[runStart + 1] = rowWidth - addr;
					l = runLengths[runStart + 1];
				}
				if (l != 0)
				{
					int o1 = offset + (addr >> 3);
					int r1 = addr & 7;
					if (l > 8 - r1)
					{
						if (r1 != 0)
						{
							// Sets every bit of the first byte from offset r1 down to the lowest
							// bit.
							buffer[o1] |= (byte)(255 >> r1);
							o1++;
							l -= 8 - r1;
						}
						int y1 = l >> 3;
						if (y1 != 0)
						{
							if (y1 / 4 > 1)
							{
								while (y1 != 0 && !IsMultipleOf4(o1))
								{
									buffer[o1] = 255;
									o1++;
									y1--;
								}
								int ab = y1 - y1 % 4;
								y1 -= ab;
								for (int ac = ab + o1; o1 < ac; o1++)
								{
									buffer[o1] = 255;
								}
							}
							FillBytes(y1, buffer, ref o1, (byte)255);
							l &= 7;
						}
						if (l != 0)
						{
							// 65280 (0xFF00) shifted right by l leaves the top l bits set in the
							// low byte; l = 3 gives 0xE0.
							buffer[o1] |= (byte)(65280 >> l);
						}
					}
					else
					{
						buffer[o1] |= (byte)(leftBitMasks[l] >> r1);
					}
					addr += runLengths[runStart + 1];
				}
				runStart += 2;
			}
		}

		bool AtEndOfStrip()
		{
			return stripPosition >= stripLength;
		}

		int PeekBits(int bits)
		{
			// Returns the next bits without consuming them; the first coded bit is the lowest bit
			// of bitBuffer.
			return bitBuffer & ((1 << bits) - 1);
		}

		void ConsumeBits(int bits)
		{
			bitCount -= bits;
			bitBuffer >>= bits;
		}

		bool RefillOneByte(int bits)
		{
			// At the end of the strip with some bits left, bitCount is raised to the requested
			// width so the trailing bits, padded with zeros, can still be matched. Only an empty
			// buffer fails.
			if (bitCount < bits)
			{
				if (AtEndOfStrip())
				{
					if (bitCount == 0)
					{
						return false;
					}
					bitCount = bits;
				}
				else
				{
					// The new byte goes above the bits already held, which keeps the stream order
					// least-significant first.
					bitBuffer |= bitOrderTable[stripData[stripPosition]] << bitCount;
					stripPosition++;
					bitCount += 8;
				}
			}
			return true;
		}

		/// <summary>
		/// Works like RefillOneByte but may add two bytes, enough for the 12- and 13-bit run-code
		/// lookahead.
		/// </summary>
		bool RefillTwoBytes(int bits)
		{
			if (bitCount < bits)
			{
				if (AtEndOfStrip())
				{
					if (bitCount == 0)
					{
						return false;
					}
					bitCount = bits;
				}
				else
				{
					bitBuffer |= bitOrderTable[stripData[stripPosition]] << bitCount;
					stripPosition++;
					bitCount += 8;
					if (bitCount < bits)
					{
						if (AtEndOfStrip())
						{
							bitCount = bits;
						}
						else
						{
							bitBuffer |= bitOrderTable[stripData[stripPosition]] << bitCount;
							stripPosition++;
							bitCount += 8;
						}
					}
				}
			}
			return true;
		}

		bool ReadModeCode(out CodeTableEntry entry, int bits)
		{
			if (!RefillOneByte(bits))
			{
				entry = default(CodeTableEntry);
				return false;
			}
			// The lookup peeks bits bits, but only the length given by the table entry is
			// consumed.
			entry = CodeTableEntry.FromTable(modeCodeTable, PeekBits(bits));
			ConsumeBits(entry.BitLength);
			return true;
		}

		bool ReadRunCode(out CodeTableEntry entry, int bits, bool isBlack)
		{
			if (!RefillTwoBytes(bits))
			{
				entry = default(CodeTableEntry);
				return false;
			}
			if (isBlack)
			{
				entry = CodeTableEntry.FromTable(blackCodeTable, PeekBits(bits));
			}
			else
			{
				entry = CodeTableEntry.FromTable(whiteCodeTable, PeekBits(bits));
			}
			ConsumeBits(entry.BitLength);
			return true;
		}

		/// <summary>
		/// Unless an EOL was already consumed, bits are skipped one at a time until eleven zero
		/// bits are ahead. Zero fill bytes are then skipped, and the remaining zeros plus the
		/// terminating 1 bit are consumed, leaving the stream at the start of the row.
		/// </summary>
		bool SkipToEol()
		{
			if (eolFound == 0)
			{
				while (true)
				{
					if (!RefillTwoBytes(11))
					{
						return false;
					}
					if (PeekBits(11) == 0)
					{
						break;
					}
					ConsumeBits(1);
				}
			}
			while (true)
			{
				if (!RefillOneByte(8))
				{
					return false;
				}
				if (PeekBits(8) != 0)
				{
					while (PeekBits(1) == 0)
					{
						ConsumeBits(1);
					}
					ConsumeBits(1);
					eolFound = 0;
					return true;
				}
				ConsumeBits(8);
			}
		}

		bool AllocateRuns()
		{
			bool flag = (compression == TiffCompression.Group3Fax | compression == TiffCompression.Group4Fax);
			runs = null;
			// Run capacity is the width rounded up to 32, doubled in 2D modes, then doubled again
			// for the array. For example, width 1700 gives 1728, then 3456, then an array of 6912
			// whose reference half starts at 3456.
			int b = (width + 31) / 32 * 32;
			if (flag)
			{
				long l = b * 2L;
				if (l > 2147483647L)
				{
					return false;
				}
				b = (int)l;
			}
			// A zero width, or sizes beyond the int range, fail and leave runs null.
			if (b == 0 || b * 2L > 2147483647L)
			{
				return false;
			}
			runs = new int[2 * b];
			currentRunsStart = 0;
			if (flag)
			{
				referenceRunsStart = b;
			}
			else
			{
				referenceRunsStart = -1;
			}

			if (flag)
			{
				dataEnabled = new byte[rowBytes + 1];
			}
			else
			{
				dataEnabled = null;
			}
			return true;
		}

		bool DecodeRle(byte[] buffer, int offset, int count)
		{
			int y = currentRunsStart;
			while (count > 0)
			{
				rowPosition = 0;
				runLength = 0;
				runIndex = y;
				if (DecodeRow1D("Fax3DecodeRLE"))
				{
					FillRuns(buffer, offset, runs, y, runIndex, this.width);
					if (byteAlignRows)
					{
						// Drops bitCount modulo 8 bits, the rest of the current partial byte, so
						// the next row starts on a byte boundary. With 11 bits held, 3 are
						// dropped.
						int dx = bitCount - (bitCount & ~7);
						ConsumeBits(dx);
					}
					offset += rowBytes;
					count -= rowBytes;
					rowCount++;
				}
				else
				{
					FillRuns(buffer, offset, runs, y, runIndex, this.width);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Each row must be preceded by an EOL. A missing EOL or a bad row paints the partial row
		/// and stops.
		/// </summary>
		bool Decode1D(byte[] buffer, int offset, int count)
		{
			rowRunsStart = currentRunsStart;
			while (count > 0)
			{
				rowPosition = 0;
				runLength = 0;
				runIndex = rowRunsStart;
				if (!SkipToEol())
				{
					FinishRuns("Fax3Decode1D");
					FillRuns(buffer, offset, runs, rowRunsStart, runIndex, this.width);
					return false;
				}
				if (!DecodeRow1D("Fax3Decode1D"))
				{
					FillRuns(buffer, offset, runs, rowRunsStart, runIndex, this.width);
					return false;
				}
				FillRuns(buffer, offset, runs, rowRunsStart, runIndex, this.width);
				offset += rowBytes;
				count -= rowBytes;
				rowCount++;
			}
			return true;
		}

		bool Decode2D(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				rowPosition = 0;
				runLength = 0;
				runIndex = currentRunsStart;
				rowRunsStart = currentRunsStart;
				bool flag = false;
				if (!SkipToEol())
				{
					flag = true;
				}
				if (!flag)
				{
					if (!RefillOneByte(1))
					{
						flag = true;
					}
				}
				if (!flag)
				{
					// A tag bit of 1 means the row is coded 1D; 0 means it is coded 2D against the
					// reference row.
					int f = PeekBits(1);
					ConsumeBits(1);
					referenceRunIndex = referenceRunsStart;
					// The first reference run is the white length before the first change, which
					// becomes the initial b1.
					int b = runs[referenceRunIndex];
					referenceRunIndex++;
					bool flag2 = false;
					if (f != 0)
					{
						flag2 = DecodeRow1D("Fax3Decode2D");
					}
					else
					{
						flag2 = DecodeRow2D("Fax3Decode2D", b);
					}
					if (flag2)
					{
						FillRuns(buffer, offset, runs, rowRunsStart, runIndex, this.width);
						// A zero entry is written after the row's runs before the halves swap, so
						// the finished row becomes a terminated reference line.
						AddRun(0);
						// Swapping the start indexes, not the data, makes the row just decoded the
						// next reference.
						Swap(ref currentRunsStart, ref referenceRunsStart);
						offset += rowBytes;
						count -= rowBytes;
						rowCount++;
						continue;
					}
				}
				else
				{
					FinishRuns("Fax3Decode2D");
				}
				FillRuns(buffer, offset, runs, rowRunsStart, runIndex, this.width);
				return false;
			}
			return true;
		}

		void AddRun(int length)
		{
			CheckRunSpace();
			// Adds any pending make-up length to the terminating length; a pending 64 plus 5
			// stores 69.
			runs[runIndex] = runLength + length;
			runIndex++;
			rowPosition += length;
			runLength = 0;
		}

		void FinishRuns(string decoderName)
		{
			// Forces the row to total exactly the width. Pending length is flushed, trailing runs
			// are dropped while the total is too long, and a short row is padded with white, first
			// adding a zero black run if the last run was white. For width 100, runs 40, 30, 50
			// lose the 50 and gain 30 white. A row still too long with no runs left becomes one
			// full-width white run and an empty black run.
			if (runLength != 0)
			{
				AddRun(0);
			}
			if (rowPosition != this.width)
			{
				while (rowPosition > this.width && runIndex > rowRunsStart)
				{
					runIndex--;
					rowPosition -= runs[runIndex];
				}
				if (rowPosition < this.width)
				{
					if (rowPosition < 0)
					{
						rowPosition = 0;
					}
					if (((runIndex - rowRunsStart) & 1) != 0)
					{
						AddRun(0);
					}
					AddRun(this.width - rowPosition);
				}
				else if (rowPosition > this.width)
				{
					AddRun(this.width);
					AddRun(0);
				}
			}
		}

		void PublishOutline(string decoderName)
		{
			FinishRuns(decoderName);
		}

		bool DecodeRow1D(string decoderName)
		{
			// Alternates a white code read with 12 bits of lookahead and a black code read with
			// 13. States 9 and 11 (white) or 10 and 11 (black) add to the pending length without
			// ending the run. State 7 ends a white run, 8 ends a black run and 12 marks an EOL;
			// any other state finishes the row, as does reaching the width.
			while (true)
			{
				CodeTableEntry site;
				if (!ReadRunCode(out site, 12, false))
				{
					FinishRuns(decoderName);
					return false;
				}
				bool flag = false;
				switch (site.State)
				{
					case 12:
						eolFound = 1;
						FinishRuns(decoderName);
						return true;
					case 7:
						AddRun(site.Value);
						flag = true;
						break;
					case 9:
					case 11:
						rowPosition += site.Value;
						runLength += site.Value;
						break;
					default:
						FinishRuns(decoderName);
						return true;
				}
				if (flag)
				{
					if (rowPosition >= this.width)
					{
						FinishRuns(decoderName);
						return true;
					}
					bool flag2;
					do
					{
						if (!ReadRunCode(out site, 13, true))
						{
							FinishRuns(decoderName);
							return false;
						}
						flag2 = false;
						switch (site.State)
						{
							case 12:
								eolFound = 1;
								FinishRuns(decoderName);
								return true;
							case 8:
								AddRun(site.Value);
								flag2 = true;
								break;
							case 10:
							case 11:
								rowPosition += site.Value;
								runLength += site.Value;
								break;
							default:
								FinishRuns(decoderName);
								return true;
						}
					}
					while (!flag2);
					if (rowPosition >= this.width)
					{
						FinishRuns(decoderName);
						return true;
					}
					// A zero white run followed by a zero black run adds nothing, so the pair is
					// removed to save run space.
					if (runs[runIndex - 1] == 0)
					{
						if (runs[runIndex - 2] == 0)
						{
							runIndex -= 2;
						}
					}
				}
			}
		}

		/// <summary>
		/// b1 is the first change on the reference line not yet passed, and referenceRunIndex
		/// points at the next reference run to add to it. Mode codes are read with 7 bits of
		/// lookahead until the row is full or a mode ends it.
		/// </summary>
		bool DecodeRow2D(string decoderName, int b1)
		{
			bool ret = false;
			while (rowPosition < this.width && !ret)
			{
				CodeTableEntry site;
				if (!ReadModeCode(out site, 7))
				{
					PublishOutline(decoderName);
					return false;
				}
				int f = site.State;
				switch (f)
				{
					// State 1 moves the position to b2, the change after b1, without ending the
					// current run; b1 then advances one more change.
					case 1:
						AdvanceB1(ref b1);
						b1 += ReferenceRun(referenceRunIndex);
						referenceRunIndex++;
						runLength += b1 - rowPosition;
						rowPosition = b1;
						b1 += ReferenceRun(referenceRunIndex);
						referenceRunIndex++;
						break;
					case 2:
						// State 2 reads two 1D-coded runs. An odd run count so far means the
						// current colour is black, so black is read before white; otherwise white
						// comes first. An unexpected code ends the row.
						if (((runIndex - rowRunsStart) & 1) != 0)
						{
							bool flag2;
							do
							{
								if (!ReadRunCode(out site, 13, true))
								{
									PublishOutline(decoderName);
									return false;
								}
								flag2 = false;
								switch (site.State)
								{
									case 8:
										AddRun(site.Value);
										flag2 = true;
										break;
									case 10:
									case 11:
										rowPosition += site.Value;
										runLength += site.Value;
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
								if (!ReadRunCode(out site, 12, false))
								{
									PublishOutline(decoderName);
									return false;
								}
								flag3 = false;
								switch (site.State)
								{
									case 7:
										AddRun(site.Value);
										flag3 = true;
										break;
									case 9:
									case 11:
										rowPosition += site.Value;
										runLength += site.Value;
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
								if (!ReadRunCode(out site, 12, false))
								{
									PublishOutline(decoderName);
									return false;
								}
								flag4 = false;
								switch (site.State)
								{
									case 7:
										AddRun(site.Value);
										flag4 = true;
										break;
									case 9:
									case 11:
										rowPosition += site.Value;
										runLength += site.Value;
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
								if (!ReadRunCode(out site, 13, true))
								{
									PublishOutline(decoderName);
									return false;
								}
								flag5 = false;
								switch (site.State)
								{
									case 8:
										AddRun(site.Value);
										flag5 = true;
										break;
									case 10:
									case 11:
										rowPosition += site.Value;
										runLength += site.Value;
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
							AdvanceB1(ref b1);
						}
						break;
					// State 3 ends the run exactly at b1, then moves b1 to the next reference
					// change.
					case 3:
						AdvanceB1(ref b1);
						AddRun(b1 - rowPosition);
						b1 += ReferenceRun(referenceRunIndex);
						referenceRunIndex++;
						break;
					// State 4 ends the run site.Value pixels right of b1; with b1 50, position 30
					// and value 2, it adds a run of 22.
					case 4:
						AdvanceB1(ref b1);
						AddRun(b1 - rowPosition + site.Value);
						b1 += ReferenceRun(referenceRunIndex);
						referenceRunIndex++;
						break;
					// State 5 ends the run site.Value pixels left of b1, then steps the reference
					// back one run so b1 moves to the previous change.
					case 5:
						AdvanceB1(ref b1);
						AddRun(b1 - rowPosition - site.Value);
						referenceRunIndex--;
						b1 -= ReferenceRun(referenceRunIndex);
						break;
					// State 6 closes the row with one run reaching the width.
					case 6:
						CheckRunSpace();
						runs[runIndex] = this.width - rowPosition;
						runIndex++;
						ret = true;
						break;
					// State 12 closes the row, consumes four more bits and records that an EOL was
					// seen; Group 4 treats that as the end of data.
					case 12:
						CheckRunSpace();
						runs[runIndex] = this.width - rowPosition;
						runIndex++;
						if (!RefillOneByte(4))
						{
							PublishOutline(decoderName);
							return false;
						}
						PeekBits(4);
						ConsumeBits(4);
						eolFound = 1;
						ret = true;
						break;
					default:
						ret = true;
						break;
				}
			}
			// If a pending length remains and position plus pending is short of the width, one
			// peeked bit decides. A 0 bit stops without flushing; a 1 bit is consumed and the
			// pending length is stored as a run.
			if (!ret && runLength != 0)
			{
				if (runLength + rowPosition < this.width)
				{
					if (!RefillOneByte(1))
					{
						PublishOutline(decoderName);
						return false;
					}
					if (PeekBits(1) == 0)
					{
						ret = true;
					}
					if (!ret)
					{
						ConsumeBits(1);
					}
				}
				if (!ret)
				{
					AddRun(0);
				}
			}
			FinishRuns(decoderName);
			return true;
		}

		/// <summary>
		/// Group 4 has no EOLs between rows. Each row is coded 2D against the previous one, and a
		/// row that ends on an EOL counts as the end of data. On failure up to 13 bits are
		/// discarded and the partial row is still painted.
		/// </summary>
		bool DecodeGroup4(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				rowPosition = 0;
				runLength = 0;
				rowRunsStart = currentRunsStart;
				runIndex = currentRunsStart;
				referenceRunIndex = referenceRunsStart;
				int b = runs[referenceRunIndex];
				referenceRunIndex++;
				bool flag = DecodeRow2D("Fax4Decode", b);
				if (flag && eolFound != 0)
				{
					flag = false;
				}
				if (flag)
				{
					FillRuns(buffer, offset, runs, rowRunsStart, runIndex, this.width);
					AddRun(0);
					Swap(ref currentRunsStart, ref referenceRunsStart);
					offset += rowBytes;
					count -= rowBytes;
					rowCount++;
				}
				else
				{
					RefillTwoBytes(13);
					ConsumeBits(13);
					FillRuns(buffer, offset, runs, rowRunsStart, runIndex, this.width);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// One decoded table entry: the state that tells the row decoders what the code means, the
		/// code length in bits, and its run length or offset value.
		/// </summary>
		struct CodeTableEntry
		{
			internal byte State;
			internal byte BitLength;
			internal int Value;
			internal CodeTableEntry(byte state, byte bitLength, int value)
			{
				this.State = state;
				this.BitLength = bitLength;
				this.Value = value;
			}

			internal static CodeTableEntry FromTable(int[] table, int code)
			{
				// Entries are three ints wide, so code 5 reads table elements 15, 16 and 17.
				int a = code * 3;
				return new CodeTableEntry((byte)table[a], (byte)table[a + 1], table[a + 2]);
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
