using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Parsed cmap table: a header, its encoding records, and for each record a code-to-glyph map
	/// filled from the subtable that the record points at.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfCmapTable : OtfTable
	{
		private ushort uriList;

		private ushort versionCount;

		private OtfEncodingRecordTable[] sessionEnabled;

		internal OtfCmapTable()
		{
			tag = 1668112752u;
		}

		internal ushort UpdateSymbol
		{
			get
			{
				return uriList;
			}
			set
			{
				uriList = value;
			}
		}

		internal ushort LoadMenu
		{
			get
			{
				return versionCount;
			}
			set
			{
				versionCount = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public OtfEncodingRecordTable[] EncodingRecords
		{
			get
			{
				return sessionEnabled;
			}
			set
			{
				sessionEnabled = value;
			}
		}

		/// <summary>
		/// Returns the first record whose platform and encoding IDs both match, or null when none
		/// does.
		/// </summary>
		internal OtfEncodingRecordTable TestDisk(ushort address, ushort previousAddress)
		{
			for (int i = 0; i < sessionEnabled.Length; i++)
			{
				if (sessionEnabled[i].PlatformID == address && sessionEnabled[i].EncodingID == previousAddress)
				{
					return sessionEnabled[i];
				}
			}
			return null;
		}

		/// <summary>
		/// address is read as consecutive platform/encoding pairs, so its length must be even.
		/// Returns the first record that matches none of the pairs, or null.
		/// </summary>
		internal OtfEncodingRecordTable SplitForm(ushort[] address)
		{
			for (int i = 0; i < sessionEnabled.Length; i++)
			{
				bool found = false;
				for (int j = 0; j < address.Length; j += 2)
				{
					if (sessionEnabled[i].PlatformID == address[j] && sessionEnabled[i].EncodingID == address[j + 1])
					{
						found = true;
					}
				}
				if (!found)
				{
					return sessionEnabled[i];
				}
			}
			return null;
		}

		/// <summary>
		/// The current stream position is taken as the table start, and subtable offsets in the
		/// records count from it. A nonzero previousAddress only marks the table invalid when that
		/// many bytes would run past the stream end; parsing still goes on.
		/// </summary>
		internal static OtfCmapTable InsertServer(Stream address, uint previousAddress)
		{
			long position = address.Position;
			long tableStart = position;
			OtfCmapTable otfCmapTable = new OtfCmapTable();
			if (previousAddress > 0)
			{
				otfCmapTable.IsValid = tableStart + previousAddress <= address.Length;
			}
			otfCmapTable.uriList = PublishDevice(address, ref otfCmapTable.isValid);
			otfCmapTable.versionCount = PublishDevice(address, ref otfCmapTable.isValid);
			// All records are read before any subtable, because reaching a subtable seeks away
			// from the record list.
			otfCmapTable.sessionEnabled = new OtfEncodingRecordTable[otfCmapTable.versionCount];
			for (int i = 0; i < otfCmapTable.versionCount; i++)
			{
				otfCmapTable.sessionEnabled[i] = OtfEncodingRecordTable.InsertServer(address, 0);
			}
			for (int j = 0; j < otfCmapTable.versionCount; j++)
			{
				// Records whose offset is not below the stream length are skipped and keep an
				// empty map.
				if (otfCmapTable.EncodingRecords[j].UpdateDockingPane >= 0 && otfCmapTable.EncodingRecords[j].UpdateDockingPane < address.Length)
				{
					address.Seek(tableStart + otfCmapTable.EncodingRecords[j].UpdateDockingPane, SeekOrigin.Begin);
					otfCmapTable.EncodingRecords[j].ClearDomain = PublishDevice(address, ref otfCmapTable.isValid);
					_ = otfCmapTable.EncodingRecords[j].ClearDomain;
					// Unlisted formats skip to the next record. Formats 5 and 7 to 11 are accepted
					// but leave the map empty.
					switch (otfCmapTable.EncodingRecords[j].ClearDomain)
					{
					case 0:
						_ = PublishDevice(address, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].DeploySymbol = PublishDevice(address, ref otfCmapTable.isValid);
						// Format 0 holds one byte-wide glyph ID for each code from 0 to 255.
						for (ushort code = 0; code < 256; code = (ushort)(code + 1))
						{
							otfCmapTable.EncodingRecords[j].EncodingMap[code] = CleanMenu(address, ref otfCmapTable.isValid);
						}
						break;
					default:
						continue;
					case 6:
					{
						_ = PublishDevice(address, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].DeploySymbol = PublishDevice(address, ref otfCmapTable.isValid);
						ushort firstCode = PublishDevice(address, ref otfCmapTable.isValid);
						ushort startCode = firstCode;
						ushort entryCount = PublishDevice(address, ref otfCmapTable.isValid);
						// Consecutive codes from firstCode: firstCode 32 with three entries fills
						// codes 32, 33 and 34. The sum is cast to ushort, so it wraps past 65535.
						for (ushort index = 0; index < entryCount; index = (ushort)(index + 1))
						{
							otfCmapTable.EncodingRecords[j].EncodingMap[(ushort)(index + startCode)] = PublishDevice(address, ref otfCmapTable.isValid);
						}
						break;
					}
					case 4:
					{
						int length = PublishDevice(address, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].DeploySymbol = PublishDevice(address, ref otfCmapTable.isValid);
						ushort segCountX2 = PublishDevice(address, ref otfCmapTable.isValid);
						ushort segCount = (ushort)(segCountX2 / 2);
						ushort searchRange = PublishDevice(address, ref otfCmapTable.isValid);
						ushort entrySelector = PublishDevice(address, ref otfCmapTable.isValid);
						ushort rangeShift = PublishDevice(address, ref otfCmapTable.isValid);
						ushort[] startCodes = new ushort[segCount];
						ushort[] endCodes = new ushort[segCount];
						int[] idDeltas = new int[segCount];
						ushort[] idRangeOffsets = new ushort[segCount];
						for (int k = 0; k < segCount; k++)
						{
							endCodes[k] = PublishDevice(address, ref otfCmapTable.isValid);
						}
						ushort reservedPad = PublishDevice(address, ref otfCmapTable.isValid);
						int codeCount = 0;
						for (int l = 0; l < segCount; l++)
						{
							startCodes[l] = PublishDevice(address, ref otfCmapTable.isValid);
							if (endCodes[l] != ushort.MaxValue)
							{
								codeCount += endCodes[l] - startCodes[l] + 1;
							}
						}
						for (int m = 0; m < segCount; m++)
						{
							idDeltas[m] = ConnectAddin(address, ref otfCmapTable.isValid);
						}
						for (int n = 0; n < segCount; n++)
						{
							idRangeOffsets[n] = PublishDevice(address, ref otfCmapTable.isValid);
						}
						// The length covers 16 bytes of fixed fields and padding plus 8 bytes per
						// segment; what is left is the glyph ID array. For length 56 and 4
						// segments, 56 - 48 leaves 8 bytes, or 4 glyph IDs. A length that is too
						// small gives an empty array.
						length -= 8 * segCount + 16;
						if (length <= 0)
						{
							length = 0;
						}
						ushort[] glyphIds = new ushort[length / 2];
						for (int glyphIndex = 0; glyphIndex < glyphIds.Length; glyphIndex++)
						{
							glyphIds[glyphIndex] = PublishDevice(address, ref otfCmapTable.isValid);
						}
						uint mappedCount = 0u;
						for (int segment = 0; segment < segCount; segment++)
						{
							// Segments ending at 0xFFFF are skipped, so that code never gets a
							// mapping here.
							if (endCodes[segment] == ushort.MaxValue)
							{
								continue;
							}
							for (ushort code = startCodes[segment]; code <= endCodes[segment]; code = (ushort)(code + 1))
							{
								ushort glyphId = 0;
								if (idRangeOffsets[segment] > 0)
								{
									// idRangeOffset counts bytes from its own slot in
									// idRangeOffsets; this turns it into an index into glyphIds.
									// With 2 segments, segment 0, offset 4 and the second code of
									// the segment: (4 + 2) / 2 - 3 + 1 = 1. An index outside the
									// array leaves glyph 0.
									int glyphIdIndex = ((idRangeOffsets[segment] + (segment + 1) * 2) / 2 - (segCount + 1) + (code - startCodes[segment])) % 65536;
									if (glyphIdIndex >= 0 && glyphIdIndex < glyphIds.Length)
									{
										glyphId = glyphIds[glyphIdIndex];
										// Glyph 0 stays 0 and does not receive the delta.
										if (glyphId != 0)
										{
											glyphId = (ushort)((glyphId + idDeltas[segment]) % 65536);
										}
									}
								}
								else
								{
									// The ushort cast wraps the sum, so code 65 with delta -29
									// gives glyph 36.
									glyphId = (ushort)((code + idDeltas[segment]) % 65536);
								}
								otfCmapTable.EncodingRecords[j].EncodingMap[code] = glyphId;
								// Codes 0xF001 to 0xF8FF are also stored under their low byte
								// unless that byte already has an entry, so 0xF041 also fills code
								// 0x41.
								if (code >= 61441 && code < 63744)
								{
									ushort lowByte = (ushort)(code & 0xFF);
									if (!otfCmapTable.EncodingRecords[j].EncodingMap.ContainsKey(lowByte))
									{
										otfCmapTable.EncodingRecords[j].EncodingMap[lowByte] = glyphId;
									}
								}
								mappedCount++;
							}
						}
						break;
					}
					case 2:
					{
						_ = PublishDevice(address, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].DeploySymbol = PublishDevice(address, ref otfCmapTable.isValid);
						ushort[] subHeaderKeys = new ushort[256];
						int maxSubHeader = 0;
						for (int keyIndex = 0; keyIndex < subHeaderKeys.Length; keyIndex++)
						{
							subHeaderKeys[keyIndex] = PublishDevice(address, ref otfCmapTable.isValid);
							// Each key is a byte offset into the array of 8-byte subheaders, so
							// dividing by 8 gives the subheader index. The largest index sets how
							// many subheaders are read.
							maxSubHeader = Math.Max(maxSubHeader, subHeaderKeys[keyIndex] / 8);
						}
						ushort[] firstCodes = new ushort[maxSubHeader + 1];
						ushort[] entryCounts = new ushort[maxSubHeader + 1];
						short[] idDeltas = new short[maxSubHeader + 1];
						ushort[] idRangeOffsets = new ushort[maxSubHeader + 1];
						long[] rangeOffsetPositions = new long[maxSubHeader + 1];
						for (int subHeader = 0; subHeader <= maxSubHeader; subHeader++)
						{
							firstCodes[subHeader] = PublishDevice(address, ref otfCmapTable.isValid);
							entryCounts[subHeader] = PublishDevice(address, ref otfCmapTable.isValid);
							idDeltas[subHeader] = ConnectAddin(address, ref otfCmapTable.isValid);
							// idRangeOffset counts from the position of its own field, so that
							// position is recorded before the field is read.
							rangeOffsetPositions[subHeader] = address.Position;
							idRangeOffsets[subHeader] = PublishDevice(address, ref otfCmapTable.isValid);
						}
						for (int subHeader = 0; subHeader <= maxSubHeader; subHeader++)
						{
							int firstCode = firstCodes[subHeader];
							address.Seek(rangeOffsetPositions[subHeader] + idRangeOffsets[subHeader], SeekOrigin.Begin);
							int highByte = 0;
							// Subheader 0 keeps high byte 0 for single-byte codes. Any other
							// subheader takes the first high byte whose key selects it.
							for (int keyIndex = 0; subHeader > 0 && keyIndex < subHeaderKeys.Length; keyIndex++)
							{
								if (subHeaderKeys[keyIndex] / 8 == subHeader)
								{
									highByte = keyIndex;
									break;
								}
							}
							for (int entry = 0; entry < entryCounts[subHeader]; entry++)
							{
								// High byte 0x81, firstCode 0x40 and entry 2 give code 0x8142.
								int code = (highByte << 8) + (firstCode + entry);
								ushort glyphId = PublishDevice(address, ref otfCmapTable.isValid);
								int value = glyphId;
								// The delta is added without wrapping, so the stored glyph can be
								// negative or above 65535.
								value += idDeltas[subHeader] % 65536;
								otfCmapTable.EncodingRecords[j].EncodingMap[(ushort)code] = value;
							}
						}
						break;
					}
					case 5:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
						break;
					case 12:
					{
						_ = PublishDevice(address, ref otfCmapTable.isValid);
						uint length = ExitNetwork(address, ref otfCmapTable.isValid);
						if (length > 0)
						{
							_ = ExitNetwork(address, ref otfCmapTable.isValid);
							uint groupCount = ExitNetwork(address, ref otfCmapTable.isValid);
							// Each group maps startChar through endChar to consecutive glyphs from
							// its start glyph: 0x41 to 0x43 with glyph 10 gives 10, 11 and 12. A
							// zero length reads no groups.
							for (uint group = 0u; group < groupCount; group++)
							{
								uint startChar = ExitNetwork(address, ref otfCmapTable.isValid);
								uint endChar = ExitNetwork(address, ref otfCmapTable.isValid);
								int endCode = (int)endChar;
								int glyphId = (int)ExitNetwork(address, ref otfCmapTable.isValid);
								for (int charCode = (int)startChar; charCode <= endCode; charCode++)
								{
									otfCmapTable.EncodingRecords[j].EncodingMap[charCode] = glyphId;
									glyphId++;
								}
							}
						}
						break;
					}
					}
				}
			}
			return otfCmapTable;
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfEncodingRecordTable : OtfTable
	{
		private ushort currentName;

		private ushort lastKeywords;

		private uint captionAvailable;

		private ushort pathToken;

		private ushort nextGenerator;

		private Core.Encodings.PdfFontEncoding rootContainer;

		private System.Collections.Generic.Dictionary<int, int> keywordsAvailable;

		// Create new instance of OtfEncodingRecordTable class.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OtfEncodingRecordTable()
		{
			keywordsAvailable = new System.Collections.Generic.Dictionary<int, int>();
		}

		// Platform ID for the encoding.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ushort PlatformID
		{
			get
			{
				return currentName;
			}
			set
			{
				currentName = value;
			}
		}

		// Encoding ID for the encoding.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ushort EncodingID
		{
			get
			{
				return lastKeywords;
			}
			set
			{
				lastKeywords = value;
			}
		}

		internal uint UpdateDockingPane
		{
			get
			{
				return captionAvailable;
			}
			set
			{
				captionAvailable = value;
			}
		}

		internal ushort ClearDomain
		{
			get
			{
				return pathToken;
			}
			set
			{
				pathToken = value;
			}
		}

		internal ushort DeploySymbol
		{
			get
			{
				return nextGenerator;
			}
			set
			{
				nextGenerator = value;
			}
		}

		// Encoding of the font.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Core.Encodings.PdfFontEncoding Encoding
		{
			get
			{
				return rootContainer;
			}
			set
			{
				rootContainer = value;
			}
		}

		// Dictionary mapping character codes to unicode codes.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public System.Collections.Generic.Dictionary<int, int> EncodingMap
		{
			get
			{
				return keywordsAvailable;
			}
			set
			{
				keywordsAvailable = value;
			}
		}

		/// <summary>
		/// Reads the platform ID, encoding ID and subtable offset at the current position, and
		/// derives Encoding from the ID pair right away.
		/// </summary>
		internal static OtfEncodingRecordTable InsertServer(Stream address, int previousAddress)
		{
			long position = address.Position;
			OtfEncodingRecordTable otfEncodingRecordTable = new OtfEncodingRecordTable();
			if (previousAddress > 0)
			{
				otfEncodingRecordTable.IsValid = position + previousAddress <= address.Length;
			}
			otfEncodingRecordTable.currentName = PublishDevice(address, ref otfEncodingRecordTable.isValid);
			otfEncodingRecordTable.lastKeywords = PublishDevice(address, ref otfEncodingRecordTable.isValid);
			otfEncodingRecordTable.captionAvailable = ExitNetwork(address, ref otfEncodingRecordTable.isValid);
			otfEncodingRecordTable.Encoding = ReducePlugin(otfEncodingRecordTable.currentName, otfEncodingRecordTable.lastKeywords);
			return otfEncodingRecordTable;
		}

		/// <summary>
		/// Maps a platform and encoding ID pair to a PDF font encoding. Any pair not listed gives
		/// None.
		/// </summary>
		internal static Core.Encodings.PdfFontEncoding ReducePlugin(int address, int previousAddress)
		{
			if (address == 2 && previousAddress == -1)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (address == 0 && previousAddress == -1)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (address == 1 && previousAddress == 0)
			{
				return Core.Encodings.PdfFontEncoding.MacRoman;
			}
			if (address == 3 && previousAddress == 0)
			{
				return Core.Encodings.PdfFontEncoding.MicrosoftSymbol;
			}
			if (address == 3 && previousAddress == 10)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (address == 3 && previousAddress == 1)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (address == 3 && previousAddress == 2)
			{
				return Core.Encodings.PdfFontEncoding.ShiftJis;
			}
			if (address == 3 && previousAddress == 3)
			{
				return Core.Encodings.PdfFontEncoding.GB2312;
			}
			if (address == 3 && previousAddress == 4)
			{
				return Core.Encodings.PdfFontEncoding.Big5;
			}
			if (address == 3 && previousAddress == 5)
			{
				return Core.Encodings.PdfFontEncoding.Wansung;
			}
			if (address == 3 && previousAddress == 6)
			{
				return Core.Encodings.PdfFontEncoding.Johab;
			}
			return Core.Encodings.PdfFontEncoding.None;
		}
	}
}
