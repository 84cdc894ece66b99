/*
 * Parses an OpenType font's character-to-glyph mapping data from a stream into encoding records,
 * each with a dictionary from character code to glyph id. Read first reads the version and the
 * 8-byte records (platform id, encoding id, offset). It then seeks to each record's subtable,
 * measured from the table start, and fills that record's EncodingMap according to the subtable's
 * format. Callers pick a record with FindEncodingRecord or FindOtherEncodingRecord. GetEncoding
 * gives each record a PdfFontEncoding from its platform and encoding ids.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfCmapTable : OtfTable
	{
		private ushort version;

		private ushort encodingRecordCount;

		/// <summary>
		/// Filled only by Read or the setter, so the Find methods need one of them to have run
		/// first.
		/// </summary>
		private OtfEncodingRecordTable[] encodingRecords;

		internal OtfCmapTable()
		{
			tag = 1668112752u;
		}

		internal ushort Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		internal ushort EncodingRecordCount
		{
			get
			{
				return encodingRecordCount;
			}
			set
			{
				encodingRecordCount = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public OtfEncodingRecordTable[] EncodingRecords
		{
			get
			{
				return encodingRecords;
			}
			set
			{
				encodingRecords = value;
			}
		}

		/// <summary>
		/// Returns the first record whose platform and encoding ids both match, or null when none
		/// does.
		/// </summary>
		internal OtfEncodingRecordTable FindEncodingRecord(ushort platformId, ushort encodingId)
		{
			for (int i = 0; i < encodingRecords.Length; i++)
			{
				if (encodingRecords[i].PlatformID == platformId && encodingRecords[i].EncodingID == encodingId)
				{
					return encodingRecords[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Takes a flat array of platform/encoding pairs, e.g. {3,1,3,10}, and returns the first
		/// record matching no pair, or null if every record is excluded. The array length is taken
		/// to be even.
		/// </summary>
		internal OtfEncodingRecordTable FindOtherEncodingRecord(ushort[] excludedIdPairs)
		{
			for (int i = 0; i < encodingRecords.Length; i++)
			{
				bool found = false;
				for (int j = 0; j < excludedIdPairs.Length; j += 2)
				{
					if (encodingRecords[i].PlatformID == excludedIdPairs[j] && encodingRecords[i].EncodingID == excludedIdPairs[j + 1])
					{
						found = true;
					}
				}
				if (!found)
				{
					return encodingRecords[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Record subtable offsets are relative to tableStart, which is the stream position on
		/// entry. The stream is left wherever the last subtable read ended.
		/// </summary>
		internal static OtfCmapTable Read(Stream stream, uint tableLength)
		{
			long position = stream.Position;
			long tableStart = position;
			OtfCmapTable otfCmapTable = new OtfCmapTable();
			// With a zero length no bounds check is made and the validity flag keeps its default.
			if (tableLength > 0)
			{
				otfCmapTable.IsValid = tableStart + tableLength <= stream.Length;
			}
			// Every read receives the table's own isValid field by reference, so all header and
			// subtable reads share one flag.
			otfCmapTable.version = ReadUInt16(stream, ref otfCmapTable.isValid);
			otfCmapTable.encodingRecordCount = ReadUInt16(stream, ref otfCmapTable.isValid);
			otfCmapTable.encodingRecords = new OtfEncodingRecordTable[otfCmapTable.encodingRecordCount];
			for (int i = 0; i < otfCmapTable.encodingRecordCount; i++)
			{
				// Records are read with length 0, so each record's own validity flag is not
				// checked against the stream length.
				otfCmapTable.encodingRecords[i] = OtfEncodingRecordTable.Read(stream, 0);
			}
			for (int j = 0; j < otfCmapTable.encodingRecordCount; j++)
			{
				// Only offsets inside the stream are followed; a record that fails this keeps an
				// empty map and format 0.
				if (otfCmapTable.EncodingRecords[j].Offset >= 0 && otfCmapTable.EncodingRecords[j].Offset < stream.Length)
				{
					stream.Seek(tableStart + otfCmapTable.EncodingRecords[j].Offset, SeekOrigin.Begin);
					otfCmapTable.EncodingRecords[j].Format = ReadUInt16(stream, ref otfCmapTable.isValid);
					_ = otfCmapTable.EncodingRecords[j].Format;
					switch (otfCmapTable.EncodingRecords[j].Format)
					{
					// Format 0 is a fixed array of 256 one-byte glyph ids for codes 0 to 255.
					case 0:
						_ = ReadUInt16(stream, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].Language = ReadUInt16(stream, ref otfCmapTable.isValid);
						for (ushort code = 0; code < 256; code = (ushort)(code + 1))
						{
							otfCmapTable.EncodingRecords[j].EncodingMap[code] = ReadByte(stream, ref otfCmapTable.isValid);
						}
						break;
					// Unlisted formats go to the next record without touching the map.
					default:
						continue;
					// Format 6 maps entryCount consecutive codes starting at firstCode. The ushort
					// cast wraps keys above 65535 back to 0.
					case 6:
					{
						_ = ReadUInt16(stream, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].Language = ReadUInt16(stream, ref otfCmapTable.isValid);
						ushort firstCode = ReadUInt16(stream, ref otfCmapTable.isValid);
						ushort startCode = firstCode;
						ushort entryCount = ReadUInt16(stream, ref otfCmapTable.isValid);
						for (ushort index = 0; index < entryCount; index = (ushort)(index + 1))
						{
							otfCmapTable.EncodingRecords[j].EncodingMap[(ushort)(index + startCode)] = ReadUInt16(stream, ref otfCmapTable.isValid);
						}
						break;
					}
					case 4:
					{
						// Held as int so the subtraction below can go negative before it is
						// clamped.
						int length = ReadUInt16(stream, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].Language = ReadUInt16(stream, ref otfCmapTable.isValid);
						ushort segCountX2 = ReadUInt16(stream, ref otfCmapTable.isValid);
						ushort segCount = (ushort)(segCountX2 / 2);
						// These three fields are skipped unused.
						ReadUInt16(stream, ref otfCmapTable.isValid);
						ReadUInt16(stream, ref otfCmapTable.isValid);
						ReadUInt16(stream, ref otfCmapTable.isValid);
						ushort[] startCodes = new ushort[segCount];
						ushort[] endCodes = new ushort[segCount];
						int[] idDeltas = new int[segCount];
						ushort[] idRangeOffsets = new ushort[segCount];
						for (int k = 0; k < segCount; k++)
						{
							endCodes[k] = ReadUInt16(stream, ref otfCmapTable.isValid);
						}
						// Skips the reserved pad between the end codes and the start codes.
						ReadUInt16(stream, ref otfCmapTable.isValid);
						int codeCount = 0;
						for (int l = 0; l < segCount; l++)
						{
							startCodes[l] = ReadUInt16(stream, ref otfCmapTable.isValid);
							if (endCodes[l] != ushort.MaxValue)
							{
								codeCount += endCodes[l] - startCodes[l] + 1;
							}
						}
						for (int m = 0; m < segCount; m++)
						{
							idDeltas[m] = ReadInt16(stream, ref otfCmapTable.isValid);
						}
						for (int n = 0; n < segCount; n++)
						{
							idRangeOffsets[n] = ReadUInt16(stream, ref otfCmapTable.isValid);
						}
						// The length counts from the format field: 16 header and pad bytes plus
						// four arrays of segCount ushorts. The remainder is the glyph id array,
						// e.g. length 40 with segCount 2 gives 40 - 32 = 8 bytes, so 4 ids.
						length -= 8 * segCount + 16;
						if (length <= 0)
						{
							length = 0;
						}
						ushort[] glyphIds = new ushort[length / 2];
						for (int glyphIndex = 0; glyphIndex < glyphIds.Length; glyphIndex++)
						{
							glyphIds[glyphIndex] = ReadUInt16(stream, ref otfCmapTable.isValid);
						}
						uint mappedCount = 0u;
						for (int segment = 0; segment < segCount; segment++)
						{
							// Segments ending at 0xFFFF are never mapped.
							if (endCodes[segment] == ushort.MaxValue)
							{
								continue;
							}
							for (ushort code = startCodes[segment]; code <= endCodes[segment]; code = (ushort)(code + 1))
							{
								ushort glyphId = 0;
								if (idRangeOffsets[segment] > 0)
								{
									// The range offset is measured from this segment's
									// idRangeOffsets entry, so the index equals idRangeOffset/2 +
									// segment - segCount + (code - start). For segCount 2, segment
									// 0, offset 4 and code equal to start: (4+2)/2 - 3 + 0 = 0,
									// the first glyph id.
									int glyphIdIndex = ((idRangeOffsets[segment] + (segment + 1) * 2) / 2 - (segCount + 1) + (code - startCodes[segment])) % 65536;
									// An index outside the array leaves glyph 0.
									if (glyphIdIndex >= 0 && glyphIdIndex < glyphIds.Length)
									{
										glyphId = glyphIds[glyphIdIndex];
										// A zero glyph stays zero; only nonzero ids get the delta,
										// wrapped to 16 bits.
										if (glyphId != 0)
										{
											glyphId = (ushort)((glyphId + idDeltas[segment]) % 65536);
										}
									}
								}
								else
								{
									// With no range offset the glyph is the code plus the delta,
									// wrapped: code 65 with delta -29 gives 36.
									glyphId = (ushort)((code + idDeltas[segment]) % 65536);
								}
								otfCmapTable.EncodingRecords[j].EncodingMap[code] = glyphId;
								// Codes from 0xF001 up to 0xF8FF are also entered under their low
								// byte, e.g. 0xF041 fills key 0x41. This only happens if that key
								// is still free, so a real single-byte mapping is never
								// overwritten.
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
						_ = ReadUInt16(stream, ref otfCmapTable.isValid);
						otfCmapTable.EncodingRecords[j].Language = ReadUInt16(stream, ref otfCmapTable.isValid);
						// Each of the 256 keys is a byte offset into the 8-byte subheaders, so
						// key/8 is a subheader index; the largest index decides how many
						// subheaders are read.
						ushort[] subHeaderKeys = new ushort[256];
						int maxSubHeader = 0;
						for (int keyIndex = 0; keyIndex < subHeaderKeys.Length; keyIndex++)
						{
							subHeaderKeys[keyIndex] = ReadUInt16(stream, ref otfCmapTable.isValid);
							maxSubHeader = Math.Max(maxSubHeader, subHeaderKeys[keyIndex] / 8);
						}
						ushort[] firstCodes = new ushort[maxSubHeader + 1];
						ushort[] entryCounts = new ushort[maxSubHeader + 1];
						short[] idDeltas = new short[maxSubHeader + 1];
						ushort[] idRangeOffsets = new ushort[maxSubHeader + 1];
						long[] rangeOffsetPositions = new long[maxSubHeader + 1];
						for (int subHeader = 0; subHeader <= maxSubHeader; subHeader++)
						{
							firstCodes[subHeader] = ReadUInt16(stream, ref otfCmapTable.isValid);
							entryCounts[subHeader] = ReadUInt16(stream, ref otfCmapTable.isValid);
							idDeltas[subHeader] = ReadInt16(stream, ref otfCmapTable.isValid);
							// Each idRangeOffset counts from the position of its own field, so
							// that position is kept for the seek below.
							rangeOffsetPositions[subHeader] = stream.Position;
							idRangeOffsets[subHeader] = ReadUInt16(stream, ref otfCmapTable.isValid);
						}
						for (int subHeader = 0; subHeader <= maxSubHeader; subHeader++)
						{
							int firstCode = firstCodes[subHeader];
							stream.Seek(rangeOffsetPositions[subHeader] + idRangeOffsets[subHeader], SeekOrigin.Begin);
							int highByte = 0;
							// Subheader 0 keeps high byte 0, giving one-byte codes. Any other
							// subheader takes the first high byte whose key points to it.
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
								// E.g. high byte 0x81, firstCode 0x40 and entry 2 give code
								// 0x8142.
								int code = (highByte << 8) + (firstCode + entry);
								ushort glyphId = ReadUInt16(stream, ref otfCmapTable.isValid);
								int value = glyphId;
								// The delta is added to every glyph read, including 0, with no
								// 16-bit wrap.
								value += idDeltas[subHeader] % 65536;
								otfCmapTable.EncodingRecords[j].EncodingMap[(ushort)code] = value;
							}
						}
						break;
					}
					// These formats are recognised but add no map entries.
					case 5:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
						break;
					case 12:
					{
						_ = ReadUInt16(stream, ref otfCmapTable.isValid);
						// A zero length skips the groups entirely.
						uint length = ReadUInt32(stream, ref otfCmapTable.isValid);
						if (length > 0)
						{
							// The language field is read and discarded here, so Language stays 0
							// for this format.
							_ = ReadUInt32(stream, ref otfCmapTable.isValid);
							uint groupCount = ReadUInt32(stream, ref otfCmapTable.isValid);
							// Each group maps a code range to consecutive glyphs: start 0x1F600,
							// end 0x1F602, glyph 500 give 500, 501 and 502.
							for (uint group = 0u; group < groupCount; group++)
							{
								uint startChar = ReadUInt32(stream, ref otfCmapTable.isValid);
								uint endChar = ReadUInt32(stream, ref otfCmapTable.isValid);
								int endCode = (int)endChar;
								int glyphId = (int)ReadUInt32(stream, ref otfCmapTable.isValid);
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
		private ushort platformID;

		private ushort encodingID;

		private uint offset;

		private ushort format;

		private ushort language;

		/// <summary>
		/// Set by Read from GetEncoding.
		/// </summary>
		private Core.Encodings.PdfFontEncoding encoding;

		/// <summary>
		/// Read stores glyph ids as the values, keyed by the character code of the subtable.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, int> encodingMap;

		// Create new instance of OtfEncodingRecordTable class.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OtfEncodingRecordTable()
		{
			encodingMap = new System.Collections.Generic.Dictionary<int, int>();
		}

		// Platform ID for the encoding.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ushort PlatformID
		{
			get
			{
				return platformID;
			}
			set
			{
				platformID = value;
			}
		}

		// Encoding ID for the encoding.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ushort EncodingID
		{
			get
			{
				return encodingID;
			}
			set
			{
				encodingID = value;
			}
		}

		internal uint Offset
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}

		internal ushort Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
			}
		}

		internal ushort Language
		{
			get
			{
				return language;
			}
			set
			{
				language = value;
			}
		}

		// Encoding of the font.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Core.Encodings.PdfFontEncoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				encoding = value;
			}
		}

		// Dictionary mapping character codes to unicode codes.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public System.Collections.Generic.Dictionary<int, int> EncodingMap
		{
			get
			{
				return encodingMap;
			}
			set
			{
				encodingMap = value;
			}
		}

		/// <summary>
		/// Reads only the 8-byte record header; Format, Language and EncodingMap are filled later
		/// by the mapping table's Read after it seeks to Offset.
		/// </summary>
		internal static OtfEncodingRecordTable Read(Stream stream, int tableLength)
		{
			long position = stream.Position;
			OtfEncodingRecordTable otfEncodingRecordTable = new OtfEncodingRecordTable();
			if (tableLength > 0)
			{
				otfEncodingRecordTable.IsValid = position + tableLength <= stream.Length;
			}
			otfEncodingRecordTable.platformID = ReadUInt16(stream, ref otfEncodingRecordTable.isValid);
			otfEncodingRecordTable.encodingID = ReadUInt16(stream, ref otfEncodingRecordTable.isValid);
			otfEncodingRecordTable.offset = ReadUInt32(stream, ref otfEncodingRecordTable.isValid);
			otfEncodingRecordTable.Encoding = GetEncoding(otfEncodingRecordTable.platformID, otfEncodingRecordTable.encodingID);
			return otfEncodingRecordTable;
		}

		/// <summary>
		/// Maps platform/encoding pairs to a PdfFontEncoding, e.g. (3,1) gives Unicode and (1,0)
		/// MacRoman; any unlisted pair gives None.
		/// </summary>
		internal static Core.Encodings.PdfFontEncoding GetEncoding(int platformId, int encodingId)
		{
			if (platformId == 2 && encodingId == -1)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (platformId == 0 && encodingId == -1)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (platformId == 1 && encodingId == 0)
			{
				return Core.Encodings.PdfFontEncoding.MacRoman;
			}
			if (platformId == 3 && encodingId == 0)
			{
				return Core.Encodings.PdfFontEncoding.MicrosoftSymbol;
			}
			if (platformId == 3 && encodingId == 10)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (platformId == 3 && encodingId == 1)
			{
				return Core.Encodings.PdfFontEncoding.Unicode;
			}
			if (platformId == 3 && encodingId == 2)
			{
				return Core.Encodings.PdfFontEncoding.ShiftJis;
			}
			if (platformId == 3 && encodingId == 3)
			{
				return Core.Encodings.PdfFontEncoding.GB2312;
			}
			if (platformId == 3 && encodingId == 4)
			{
				return Core.Encodings.PdfFontEncoding.Big5;
			}
			if (platformId == 3 && encodingId == 5)
			{
				return Core.Encodings.PdfFontEncoding.Wansung;
			}
			if (platformId == 3 && encodingId == 6)
			{
				return Core.Encodings.PdfFontEncoding.Johab;
			}
			return Core.Encodings.PdfFontEncoding.None;
		}
	}
}
