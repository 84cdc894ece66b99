/*
 * Parses a CFF font program from a stream and answers the glyph, subroutine and encoding lookups
 * that rendering needs. Parse reads the header and the name, Top DICT, string and global
 * subroutine INDEXes, then decodes the first Top DICT, whose offsets drive seeks to the
 * charstrings, private dicts, local subrs, FDArray and FDSelect. When Registry is 65535 the font
 * is handled as name-keyed and gets a charset and an encoding; otherwise it is handled as
 * CID-keyed with per-font dicts. Metrics and encoding records are derived last. Parse must run
 * before any other member: the Type 2 interpreter built in ReadOutline pulls charstrings and subrs
 * back through the getters, and the code and name lookups rely on the charset and encoding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core.Fonts;
using Mivoza.Pdf.Services;

namespace Mivoza.Pdf.Render.NetStandard
{
    internal class CffFontProgram : FontProgram
	{
        /// <summary>
        /// Scratch buffer passed to PdfNumberReader for multi-byte reads; it is shared by every
        /// read, so the readers are not reentrant.
        /// </summary>
        private byte[] buffer;

        private List<byte[]> nameIndex;

        /// <summary>
        /// Only entry 0 is decoded; a CFF with several fonts is read as its first font.
        /// </summary>
        private List<byte[]> topDictIndex;

        /// <summary>
        /// Holds custom strings addressed by SIDs from 391 up; see GetGlyphName.
        /// </summary>
        private List<byte[]> stringIndex;

        private List<byte[]> globalSubrs;

        private List<byte[]> charStrings;

        private List<byte[]> fontDictArray;

        /// <summary>
        /// Parallel to fontDicts, one entry per FDArray dict, with null where a dict has no private
        /// dict or no Subrs.
        /// </summary>
        private List<List<byte[]>> fontDictLocalSubrs;

        /// <summary>
        /// Local subrs of the Top DICT's private dict, used when GetLocalSubr gets a negative font
        /// dict index.
        /// </summary>
        private List<byte[]> localSubrs;

        /// <summary>
        /// Glyph index to FDArray index, filled only for CID-keyed fonts.
        /// </summary>
        private int[] fontDictSelect;

        private CffTopDict topDict;

        private List<CffTopDict> fontDicts;

        private CffPrivateDict privateDict;

        private List<CffPrivateDict> privateDicts;

        private CffCharset charset;

        private CffEncoding encoding;

        /// <summary>
        /// Slot 0 is the Unicode record and slot 1 the CFF encoding record; both stay unset for
        /// CID-keyed composite fonts.
        /// </summary>
        private OtfEncodingRecordTable[] encodingRecords;

		internal CffFontProgram()
		{
			buffer = new byte[1024];
			glyphLookup = GlyphMapping.BuiltInEncoding;
			topDict = new CffTopDict();
			privateDict = new CffPrivateDict();
            fontDicts = new List<CffTopDict>();
			privateDicts = new List<CffPrivateDict>();
			fontDictLocalSubrs = new List<List<byte[]>>();
		}

		internal CffTopDict TopDict {
			get {
				return topDict;
			}
			set {
				topDict = value;
			}
		}

        internal List<CffTopDict> FontDicts
        {
			get {
				return fontDicts;
			}
		}

        internal CffCharset Charset
        {
			get {
				return charset;
			}
			set {
				charset = value;
			}
		}

        internal CffEncoding FontEncoding
        {
			get {
				return encoding;
			}
			set {
				encoding = value;
			}
		}

        /// <summary>
        /// Valid only after Parse has set stringIndex.
        /// </summary>
        internal int StringCount
        {
			get {
				return stringIndex.Count;
			}
		}

        /// <summary>
        /// Null until Parse reaches the encoding-record step, which CID-keyed composite fonts skip.
        /// </summary>
        internal override OtfEncodingRecordTable[] CmapRecords
        {
			get {
				return encodingRecords;
			}
		}

		internal void Parse (Stream stream, bool isCompositeFont)
		{
			// Skips the major and minor version bytes; headerSize then gives the full header
			// length.
			stream.ReadByte ();
			stream.ReadByte ();
			int headerSize = stream.ReadByte ();
			int offsetSize = stream.ReadByte ();
			// A header longer than 4 bytes is skipped so the Name INDEX is read from the right
			// place.
			if (headerSize - 4 > 0) {
				stream.Seek ((long)(headerSize - 4), SeekOrigin.Current);
			}
			nameIndex = ReadIndex (stream);
			topDictIndex = ReadIndex (stream);
			stringIndex = ReadIndex (stream);
			globalSubrs = ReadIndex (stream);
			// Requires at least one Top DICT entry; an empty INDEX makes this indexer throw.
			ParseDict (topDict, topDictIndex [0], false);
			OtfEncodingRecordTable encodingRecord;
			if (topDict.Registry == 65535u) {
				if (topDict.PrivateOffset != 0u && topDict.PrivateSize != 0u) {
					stream.Seek ((long)topDict.PrivateOffset, SeekOrigin.Begin);
					byte[] privateData = ReadBlock (stream, topDict.PrivateSize);
					ParseDict (privateDict, privateData, true);
				}
			}
			// Every dict offset is taken from SeekOrigin.Begin, so the stream must start at the
			// CFF header.
			stream.Seek ((long)topDict.CharStringsOffset, SeekOrigin.Begin);
			charStrings = ReadIndex (stream);
			if (topDict.Registry != 65535u) {
				stream.Seek ((long)topDict.FdArrayOffset, SeekOrigin.Begin);
                fontDictArray = ReadIndex(stream);
				int index = 0;
                while (index < fontDictArray.Count) {
					CffTopDict fontDict = new CffTopDict ();
					ParseDict (fontDict, fontDictArray [index], false);
					fontDicts.Add (fontDict);
					// Adds the placeholder first so that index subrs line up with fontDicts even
					// when this dict has no Subrs.
					fontDictLocalSubrs.Add (null);
					if (fontDict.PrivateOffset != 0u && fontDict.PrivateSize != 0u) {
						stream.Seek ((long)fontDict.PrivateOffset, SeekOrigin.Begin);
						byte[] fontPrivateData = ReadBlock (stream, fontDict.PrivateSize);
						CffPrivateDict fontPrivateDict = new CffPrivateDict ();
						ParseDict (fontPrivateDict, fontPrivateData, true);
						if (fontPrivateDict.SubrsOffset > 0u) {
							// The Subrs offset is relative to the start of its private dict, not
							// to the stream.
							stream.Seek ((long)(fontDict.PrivateOffset + fontPrivateDict.SubrsOffset), SeekOrigin.Begin);
							List<byte[]> subrs = ReadIndex (stream);
							fontDictLocalSubrs [fontDictLocalSubrs.Count - 1] = subrs;
						}
					}
					index++;
				}
				stream.Seek ((long)topDict.FdSelectOffset, SeekOrigin.Begin);
				ReadFontDictSelect (stream);
			}
			// For name-keyed fonts the same private dict is parsed again here into a fresh object,
			// just to locate its local subrs.
			if (topDict.PrivateOffset != 0u && topDict.PrivateSize != 0u) {
				stream.Seek ((long)topDict.PrivateOffset, SeekOrigin.Begin);
				byte[] topPrivateData = ReadBlock (stream, topDict.PrivateSize);
				CffPrivateDict topPrivateDict = new CffPrivateDict ();
				ParseDict (topPrivateDict, topPrivateData, true);
				if (topPrivateDict.SubrsOffset > 0u) {
					stream.Seek ((long)(topDict.PrivateOffset + topPrivateDict.SubrsOffset), SeekOrigin.Begin);
					localSubrs = ReadIndex (stream);
				}
			}
			// Set from the charstrings now because ReadCharset and ReadEncoding size and bound
			// their arrays by it.
			glyphCount = charStrings.Count;
			if (glyphCount > 0) {
				// Offsets 0 to 2 name predefined charsets and carry no data, so there is nothing
				// to seek to.
				if (topDict.CharsetOffset > 2u) {
					stream.Seek ((long)topDict.CharsetOffset, SeekOrigin.Begin);
				}
				// The SID-to-glyph table is built here only for CID-keyed fonts used as composite
				// fonts, where SIDs are CIDs.
				bool buildReverseCharset = !(topDict.Registry == 65535u) & isCompositeFont;
				ReadCharset (stream, (int)topDict.CharsetOffset, buildReverseCharset);
				if (topDict.Registry == 65535u) {
					// Offsets 0 and 1 name the predefined Standard and Expert encodings, so there
					// is nothing to seek to.
					if (topDict.EncodingOffset > 1u) {
						stream.Seek ((long)topDict.EncodingOffset, SeekOrigin.Begin);
					}
					ReadEncoding (stream, (int)topDict.EncodingOffset);
				}
			}
			// Without a FontMatrix the scale is assumed: the existing emUnits for simple fonts,
			// 1000 for composite fonts, and the matrix is built as 1/unitsPerEm.
			if ((object)topDict.FontMatrix == null) {
				CffTopDict dict = topDict;
				int unitsPerEm;
				if (!isCompositeFont) {
					unitsPerEm = emUnits;
				} else {
					unitsPerEm = 1000;
				}
				dict.UnitsPerEm = (uint)unitsPerEm;
				topDict.FontMatrix = new Mivoza.Pdf.Graphics.PdfMatrix (1d / topDict.UnitsPerEm, 0d, 0d, 1d / topDict.UnitsPerEm, 0d, 0d);
			} else {
				// Rounds 1/M11 to the nearest unit: M11 0.001 gives 1000.5, truncated to 1000; M11
				// 0.00048828125 gives 2048.
				topDict.UnitsPerEm = (uint)(1d / topDict.FontMatrix.M11 + 0.5);
			}
			if (topDict.Registry != 65535u) {
				// For CID-keyed fonts glyphCount becomes the largest CID plus one, taken from the
				// MaxSid that BuildReverseCharset stores.
				glyphCount = (int)charset.MaxSid + 1;
			} else {
				glyphCount = charStrings.Count;
			}
			// Reads four FontBBox entries, so FontBBox must hold at least four values at this
			// point.
			fontBoundingBox = new Mivoza.Pdf.Rendering.Core.BoundingBox (topDict.FontBBox [0], topDict.FontBBox [1], topDict.FontBBox [2], topDict.FontBBox [3]);
			emUnits = (ushort)topDict.UnitsPerEm;
			ascender = (short)fontBoundingBox.Y2;
			descender = (short)fontBoundingBox.Y1;
			// Line height is 1.2 em, for example 1200 for 1000 units, raised to the box height
			// when that is larger.
			lineHeight = (short)(emUnits * 12 / 10);
			if (lineHeight < ascender - descender) {
				lineHeight = (short)(ascender - descender);
			}
			underlinePosition = (short)topDict.UnderlinePosition;
			underlineThickness = (short)topDict.UnderlineThickness;
			// CID-keyed composite fonts stop here, before any encoding records, so CmapRecords
			// stays null for them.
			if (isCompositeFont && topDict.Registry != 65535u) {
				return;
			}
			// Record 0 is the Windows Unicode pair (platform 3, encoding 1) and becomes cmapRecord
			// only if none was chosen before.
			encodingRecords = new OtfEncodingRecordTable[2];
			encodingRecord = new OtfEncodingRecordTable ();
			encodingRecord.PlatformID = (ushort)3;
			encodingRecord.EncodingID = (ushort)1;
			encodingRecord.Encoding = PdfFontEncoding.Unicode;
			encodingRecords [0] = encodingRecord;
			if ((object)cmapRecord == null) {
				cmapRecord = encodingRecord;
			}
			// The second record is added only when the encoding maps codes; its encoding ID 0, 1
			// or 2 follows the predefined Standard or Expert offset or a custom table.
			if (encoding.CodeCount > 0) {
				encodingRecord = new OtfEncodingRecordTable ();
				encodingRecord.PlatformID = (ushort)7;
				if (encoding.Offset == 0) {
					encodingRecord.EncodingID = (ushort)0;
					encodingRecord.Encoding = PdfFontEncoding.StandardEncoding;
				} else if (encoding.Offset == 1) {
					encodingRecord.EncodingID = (ushort)1;
					encodingRecord.Encoding = PdfFontEncoding.ExpertEncoding;
				} else {
					encodingRecord.EncodingID = (ushort)2;
					encodingRecord.Encoding = PdfFontEncoding.CustomEncoding;
				}
				encodingRecords [1] = encodingRecord;
			}
			SelectUnicodeCmap ();
		}

		/// <summary>
		/// Reads one INDEX at the current position and leaves the stream just past its data.
		/// </summary>
		private List<byte[]> ReadIndex (Stream stream)
		{
			List<byte[]> items = new List<byte[]> ();
			int count = PdfNumberReader.ReadUShort (stream, buffer);
			// A count of 0 means an empty INDEX with no offset size byte and no offsets.
			if (count > 0) {
				int offsetSize = PdfNumberReader.ReadByte (stream);
				uint[] offsets = new uint [count + 1];
				// Count+1 offsets are read so that the length of each item is the difference of
				// two neighbours; an unknown offset size leaves them all 0.
				for (int i = 0; i < count + 1; i++) {
					switch (offsetSize) {
					case 1:
						offsets [i] = (uint)PdfNumberReader.ReadByte (stream);
						break;
					case 2:
						offsets [i] = PdfNumberReader.ReadUShort (stream, buffer);
						break;
					case 3:
						offsets [i] = PdfNumberReader.ReadUInt24 (stream, buffer);
						break;
					case 4:
						offsets [i] = PdfNumberReader.ReadUInt (stream, buffer);
						break;
					}
				}
				for (int i = 0; i < count; i++) {
					// Items are read one after another from the current position, so only offset
					// differences matter; a decreasing pair yields an empty item rather than a
					// negative length.
					uint length = offsets [i + 1] > offsets [i] ? offsets [i + 1] - offsets [i] : 0u;
					items.Add (ReadBlock (stream, length));
				}
			}
			return items;
		}

		/// <summary>
		/// Reads at most the bytes left in the stream: a request for 100 bytes with 40 remaining
		/// returns a 40-byte array.
		/// </summary>
		private byte[] ReadBlock (Stream stream, uint length)
		{
			long available = Math.Max (0L, stream.Length - stream.Position);
			byte[] data = new byte [(int)Math.Min ((long)length, available)];
			stream.Read (data, 0, data.Length);
			return data;
		}

		/// <summary>
		/// Decodes a DICT's operand and operator bytes, passing each operator with the operands
		/// pushed before it to the top or private handler.
		/// </summary>
		private void ParseDict (object dict, byte[] data, bool isPrivate)
		{
			Stack<double> operands = new Stack<double> ();
			int b0 = 0;
			int b1 = 0;
			int b2 = 0;
			int b3 = 0;
			int b4 = 0;
			double value = 0d;
			for (int i = 0; i < data.Length; i++) {
				b0 = data [i];
				if (i + 1 < data.Length) {
					b1 = data [i + 1];
				}
				if (i + 2 < data.Length) {
					b2 = data [i + 2];
				}
				if (i + 3 < data.Length) {
					b3 = data [i + 3];
				}
				if (i + 4 < data.Length) {
					b4 = data [i + 4];
				}
				// Bytes 0 to 21 are operators; 12 is an escape whose second byte is passed as
				// escapedOp and skipped.
				if (b0 >= 0 && b0 <= 21) {
					if (isPrivate) {
						ApplyPrivateDictOperator (dict as CffPrivateDict, operands, b0, b1);
					} else {
						ApplyTopDictOperator (dict as CffTopDict, operands, b0, b1);
					}
					if (b0 == 12) {
						i++;
					}
				} else if (b0 >= 32 && b0 <= 246) {
					// One-byte integers from -107 to 107, for example byte 139 gives 0.
					value = (double)(b0 - 139);
					operands.Push (value);
				} else if (b0 >= 247 && b0 <= 250) {
					// Two-byte positive integers from 108 to 1131: bytes 247,0 give 108 and
					// 250,255 give 1131.
					value = (double)((b0 - 247) * 256 + b1 + 108);
					operands.Push (value);
					i++;
				} else if (b0 >= 251 && b0 <= 254) {
					// Mirror of the case above, so bytes 251,0 give -108.
					value = (double)(-(b0 - 251) * 256 - b1 - 108);
					operands.Push (value);
					i++;
				} else if (b0 == 28) {
					// Read as an unsigned 16-bit value, so bytes FF FF give 65535.
					value = (double)((b1 << 8) + b2);
					operands.Push (value);
					i += 2;
				} else if (b0 == 29) {
					// The shift of b1 by 24 into an int makes values with the top bit set
					// negative, which gives a signed 32-bit result.
					value = (double)((b1 << 24) + (b2 << 16) + (b3 << 8) + b4);
					operands.Push (value);
					i += 4;
				} else if (b0 == 30) {
					bool done = false;
					string text = "";
					int pos = i + 1;
					while (true) {
						if (pos >= data.Length) {
							break;
						}
						for (int half = 0; half < 2; half++) {
							int nibble = (half == 0) ? (data [pos] >> 4) & 15 : (data [pos] & 15);
							if (nibble >= 0 && nibble <= 9) {
								text += nibble.ToString ();
							} else if (nibble == 10) {
								text += ".";
							} else if (nibble == 11) {
								text += "E+";
							} else if (nibble == 12) {
								text += "E-";
							} else if (nibble == 14) {
								text += "-";
							} else if (nibble == 15) {
								done = true;
								break;
							}
						}
						if (done) {
							break;
						}
						pos++;
					}
					value = 0d;
					// A text that does not parse leaves value at 0.
					double.TryParse (text, NumberStyles.Float, (IFormatProvider)CultureInfo.InvariantCulture, out value);
					operands.Push (value);
					// i is left on the byte holding the end nibble, so the loop's i++ moves on to
					// the next token.
					i = pos;
				}
			}
		}

		/// <summary>
		/// Pops an operator's operands from the top of the stack, so multi-operand entries are
		/// taken in reverse order of pushing.
		/// </summary>
		private void ApplyTopDictOperator (CffTopDict dict, Stack<double> operands, int op, int escapedOp)
		{
			switch (op) {
			default:
				return;
			case 0:
				dict.Version = (uint)PopOperand (operands);
				return;
			case 1:
				dict.Notice = (uint)PopOperand (operands);
				return;
			case 2:
				dict.FullName = (uint)PopOperand (operands);
				return;
			case 3:
				dict.FamilyName = (uint)PopOperand (operands);
				return;
			case 4:
				dict.Weight = (uint)PopOperand (operands);
				return;
			case 5:
				// PopOperands drains the whole stack, so an array operator takes every operand
				// pushed since the last operator that consumed its own.
				dict.FontBBox = PopOperands (operands);
				return;
			case 12:
				switch (escapedOp) {
				default:
					return;
				case 0:
					dict.Copyright = (uint)PopOperand (operands);
					return;
				case 1:
					dict.IsFixedPitch = !(PopOperand (operands) == 0d);
					return;
				case 2:
					dict.ItalicAngle = PopOperand (operands);
					return;
				case 3:
					dict.UnderlinePosition = PopOperand (operands);
					return;
				case 4:
					dict.UnderlineThickness = PopOperand (operands);
					return;
				case 5:
					dict.PaintType = (int)PopOperand (operands);
					return;
				case 6:
					dict.CharstringType = (int)PopOperand (operands);
					return;
				case 7:
					double[] matrix = PopOperands (operands);
					// A FontMatrix with fewer than six values is dropped and FontMatrix stays
					// unset.
					if (matrix.Length >= 6) {
						dict.FontMatrix = new Mivoza.Pdf.Graphics.PdfMatrix (matrix [0], matrix [1], matrix [2], matrix [3], matrix [4], matrix [5]);
						dict.HasFontMatrix = true;
					}
					return;
				case 8:
					dict.StrokeWidth = PopOperand (operands);
					return;
				case 20:
					dict.SyntheticBase = (int)PopOperand (operands);
					return;
				case 21:
					dict.PostScript = (uint)PopOperand (operands);
					return;
				case 22:
					operands.Clear ();
					return;
				case 23:
					operands.Clear ();
					return;
				// ROS pushes Registry, Ordering, Supplement in that order, so they pop in reverse.
				case 30:
					dict.Supplement = (int)PopOperand (operands);
					dict.Ordering = (uint)PopOperand (operands);
					dict.Registry = (uint)PopOperand (operands);
					return;
				case 31:
					dict.CidFontVersion = (int)PopOperand (operands);
					return;
				case 32:
					dict.CidFontRevision = (int)PopOperand (operands);
					return;
				case 33:
					dict.CidFontType = (int)PopOperand (operands);
					return;
				case 34:
					dict.CidCount = (uint)PopOperand (operands);
					return;
				case 35:
					operands.Clear ();
					return;
				case 36:
					dict.FdArrayOffset = (uint)PopOperand (operands);
					return;
				case 37:
					dict.FdSelectOffset = (uint)PopOperand (operands);
					return;
				case 38:
					dict.FontName = (uint)PopOperand (operands);
					return;
				}
			case 13:
				dict.UniqueId = (uint)PopOperand (operands);
				return;
			case 14:
				operands.Clear ();
				return;
			case 15:
				dict.CharsetOffset = (uint)PopOperand (operands);
				return;
			case 16:
				dict.EncodingOffset = (uint)PopOperand (operands);
				return;
			case 17:
				dict.CharStringsOffset = (uint)PopOperand (operands);
				return;
			case 18:
				// Private is written as size then offset, so the offset is on top of the stack.
				dict.PrivateOffset = (uint)PopOperand (operands);
				dict.PrivateSize = (uint)PopOperand (operands);
				return;
			}
		}

		/// <summary>
		/// Same popping rules as the top dict handler, for the private dict operators.
		/// </summary>
		private void ApplyPrivateDictOperator (CffPrivateDict dict, Stack<double> operands, int op, int escapedOp)
		{
			switch (op) {
			default:
				return;
			case 6:
				dict.BlueValues = PopOperands (operands);
				return;
			case 7:
				dict.OtherBlues = PopOperands (operands);
				return;
			case 8:
				dict.FamilyBlues = PopOperands (operands);
				return;
			case 9:
				dict.FamilyOtherBlues = PopOperands (operands);
				return;
			case 10:
				dict.StdHW = (int)PopOperand (operands);
				return;
			case 11:
				dict.StdVW = (int)PopOperand (operands);
				return;
			case 12:
				switch (escapedOp) {
				default:
					return;
				case 9:
					dict.BlueScale = PopOperand (operands);
					return;
				case 10:
					dict.BlueShift = (int)PopOperand (operands);
					return;
				case 11:
					dict.BlueFuzz = (int)PopOperand (operands);
					return;
				case 12:
					dict.StemSnapH = PopOperands (operands);
					return;
				case 13:
					dict.StemSnapV = PopOperands (operands);
					return;
				case 14:
					dict.ForceBold = PopOperand (operands);
					return;
				case 17:
					dict.LanguageGroup = (int)PopOperand (operands);
					return;
				case 18:
					dict.ExpansionFactor = PopOperand (operands);
					return;
				case 19:
					dict.InitialRandomSeed = (int)PopOperand (operands);
					return;
				}
			case 19:
				dict.SubrsOffset = (uint)PopOperand (operands);
				return;
			case 20:
				dict.DefaultWidthX = (int)PopOperand (operands);
				return;
			case 21:
				dict.NominalWidthX = (int)PopOperand (operands);
				return;
			}
		}

		private double PopOperand (Stack<double> operands)
		{
			// An empty stack yields 0 instead of throwing.
			return operands.Count > 0 ? operands.Pop () : 0d;
		}

		private double[] PopOperands (Stack<double> operands)
		{
			double[] values = new double[operands.Count];
			// Fills from the end so the array keeps push order: pushing 1, 2, 3 gives [1, 2, 3].
			for (int i = operands.Count - 1; i >= 0; i--) {
				values [i] = operands.Pop ();
			}
			return values;
		}

		/// <summary>
		/// Reads FDSelect at the current position; glyphs not covered, or any format other than 0
		/// or 3, keep font dict 0.
		/// </summary>
		private void ReadFontDictSelect (Stream stream)
		{
			fontDictSelect = new int[charStrings.Count];
			int format = PdfNumberReader.ReadByte (stream);
			if (format == 0) {
				for (int i = 0; i < fontDictSelect.Length; i++) {
					fontDictSelect [i] = PdfNumberReader.ReadByte (stream);
				}
				return;
			}
			if (format == 3) {
				// Format 3 lists ranges of first glyph and font dict, with the next range's first
				// glyph, or the trailing sentinel, closing each one.
				int rangeCount = PdfNumberReader.ReadUShort (stream, buffer);
				int first = PdfNumberReader.ReadUShort (stream, buffer);
				for (int r = 0; r < rangeCount; r++) {
					int fontDict = PdfNumberReader.ReadByte (stream);
					int next = PdfNumberReader.ReadUShort (stream, buffer);
					for (int glyph = first; glyph < next && glyph < fontDictSelect.Length; glyph++) {
						fontDictSelect [glyph] = fontDict;
					}
					first = next;
				}
			}
		}

		/// <summary>
		/// Fills charset.Sids with one SID (or CID) per glyph; the stream must already be at the
		/// charset data when the offset is above 2.
		/// </summary>
		private void ReadCharset (Stream stream, int charsetOffset, bool buildReverse)
		{
			int glyph = 0;
			charset = new CffCharset ();
			if (charsetOffset > 2) {
				charset.Format = (uint)PdfNumberReader.ReadByte (stream);
				charset.Sids = new ushort[glyphCount];
				// Glyph 0 is .notdef with SID 0 and is not stored in the data.
				charset.Sids [0] = 0;
				if (charset.Format == 0u) {
					glyph = 1;
					while (glyph < glyphCount) {
						charset.Sids [glyph] = PdfNumberReader.ReadUShort (stream, buffer);
						glyph++;
					}
				} else if (charset.Format == 1u || charset.Format == 2u) {
					glyph = 1;
					while (glyph < glyphCount) {
						int left;
						int k;
						ushort sid = PdfNumberReader.ReadUShort (stream, buffer);
						if (charset.Format == 2u) {
							// Format 2 stores the count of further glyphs in two bytes, format 1
							// in one.
							left = PdfNumberReader.ReadUShort (stream, buffer);
						} else {
							left = PdfNumberReader.ReadByte (stream);
						}
						// Clamps the run so SIDs do not pass 65535: SID 65530 with 10 left becomes
						// 5 left.
						if ((long)(ulong)sid > 65535L - left) {
							left = 65535 - sid;
						}
						k = 0;
						// Each range covers left+1 glyphs: SID 100 with 2 left gives glyphs SIDs
						// 100, 101 and 102.
						while (glyph < glyphCount && k <= left) {
							charset.Sids [glyph] = sid;
							k++;
							glyph++;
							sid++;
						}
					}
				}
			} else {
				charset = new CffCharset ();
				charset.Format = (uint)charsetOffset;
				charset.Sids = new ushort[glyphCount];
				if (charsetOffset == 0) {
					// Predefined charsets are copied up to glyphCount; glyphs past the table's
					// length keep SID 0.
					Array.Copy ((Array)CffStandardData.IsoAdobeCharset, 0, (Array)charset.Sids, 0, Math.Min (glyphCount, CffStandardData.IsoAdobeCharset.Length));
				} else if (charsetOffset == 1) {
					Array.Copy ((Array)CffStandardData.ExpertCharset, 0, (Array)charset.Sids, 0, Math.Min (glyphCount, CffStandardData.ExpertCharset.Length));
				} else if (charsetOffset == 2) {
					Array.Copy ((Array)CffStandardData.ExpertSubsetCharset, 0, (Array)charset.Sids, 0, Math.Min (glyphCount, CffStandardData.ExpertSubsetCharset.Length));
				}
			}
			if (buildReverse) {
				BuildReverseCharset (charset);
			}
		}

		/// <summary>
		/// Builds GlyphsBySid and MaxSid from charset.Sids over the first glyphCount glyphs; SIDs
		/// with no glyph map to 0.
		/// </summary>
		private void BuildReverseCharset (CffCharset charsetTable)
		{
			ushort maxSid = 0;
			for (int i = 0; i < glyphCount; i++) {
				if (charsetTable.Sids [i] > maxSid) {
					maxSid = charsetTable.Sids [i];
				}
			}
			charsetTable.GlyphsBySid = new ushort[maxSid + 1];
			// Walks glyphs backwards so that for a repeated SID the lowest glyph wins: Sids [0, 5,
			// 5] give GlyphsBySid[5] = 1.
			for (int i = glyphCount - 1; i >= 0; i--) {
				charsetTable.GlyphsBySid [(int)charsetTable.Sids [i]] = (ushort)i;
			}
			charsetTable.MaxSid = maxSid;
		}

		/// <summary>
		/// Builds code-to-glyph and code-to-SID tables of 256 entries; it needs charset from
		/// ReadCharset and the stream at the encoding data when the offset is above 1.
		/// </summary>
		private void ReadEncoding (Stream stream, int encodingOffset)
		{
			int index = 0;
			encoding = new CffEncoding ();
			encoding.Offset = encodingOffset;
			if (encodingOffset > 1) {
				int code = 0;
				encoding.Format = (short)PdfNumberReader.ReadByte (stream);
				int count = PdfNumberReader.ReadByte (stream);
				encoding.CodeCount = count + 1;
				encoding.Glyphs = new ushort[256];
				encoding.Sids = new ushort[256];
				// The low seven bits give the format and the top bit flags supplements read after
				// the main table.
				int format = encoding.Format & 127;
				if (format == 0) {
					// Format 0 lists one code per glyph, giving the codes for glyphs 1 to count in
					// order.
					index = 1;
					for (; index <= count; index++) {
						code = PdfNumberReader.ReadByte (stream);
						if (index < glyphCount) {
							encoding.Glyphs [code] = (ushort)index;
							encoding.Sids [code] = charset.Sids [index];
						}
					}
				} else if (format == 1) {
					int rangeLength = 1;
					int firstGlyph = 1;
					int glyph = 0;
					encoding.CodeCount = 0;
					index = 0;
					while (index < count) {
						code = PdfNumberReader.ReadByte (stream);
						rangeLength = PdfNumberReader.ReadByte (stream);
						rangeLength++;
						// Here CodeCount becomes the longest range, capped at 256, not the number
						// of codes.
						if (rangeLength > encoding.CodeCount) {
							encoding.CodeCount = rangeLength;
						}
						glyph = firstGlyph;
						while (glyph < rangeLength + firstGlyph) {
							// Codes past 255 and glyphs past glyphCount are skipped, but the run
							// still advances.
							if (glyph < glyphCount && code < 256) {
								encoding.Glyphs [code] = (ushort)glyph;
								encoding.Sids [code] = charset.Sids [glyph];
							}
							glyph++;
							code++;
						}
						index++;
						firstGlyph += rangeLength;
					}
					if (encoding.CodeCount > 256) {
						encoding.CodeCount = 256;
					}
				}
				if ((encoding.Format & 128) != 0) {
					count = PdfNumberReader.ReadByte (stream);
					index = 0;
					for (; index < count; index++) {
						code = PdfNumberReader.ReadByte (stream);
						int glyph;
						ushort sid = PdfNumberReader.ReadUShort (stream, buffer);
						// A supplement maps a code to a SID, and the glyph is the first one in the
						// charset with that SID; with no match, the code keeps its earlier glyph.
						encoding.Sids [code] = sid;
						for (glyph = 0; glyph < glyphCount; glyph++) {
							if (charset.Sids [glyph] == sid) {
								encoding.Glyphs [code] = (ushort)glyph;
								break;
							}
						}
					}
					return;
				}
			} else {
				// For the predefined encodings the SID table is copied, and glyphs come from the
				// reverse charset built just below.
				encoding.Sids = new ushort[256];
				encoding.Glyphs = new ushort[256];
				if (encodingOffset == 0) {
					Array.Copy ((Array)CffStandardData.StandardEncodingSids, 0, (Array)encoding.Sids, 0, 256);
				} else if (encodingOffset == 1) {
					Array.Copy ((Array)CffStandardData.ExpertEncodingSids, 0, (Array)encoding.Sids, 0, 256);
				}
				encoding.CodeCount = 0;
				BuildReverseCharset (charset);
				index = 0;
				for (; index < 256; index++) {
					ushort sid = encoding.Sids [index];
					ushort glyph = 0;
					if (sid != 0) {
						glyph = charset.GetGlyphForSid (sid);
					}
					// Codes whose SID has no glyph get SID 0 too, and CodeCount ends as the last
					// mapped code plus one: if that code is 200 it is 201.
					if (glyph != 0) {
						encoding.Glyphs [index] = glyph;
						encoding.CodeCount = index + 1;
					} else {
						encoding.Glyphs [index] = 0;
						encoding.Sids [index] = 0;
					}
				}
			}
		}

		protected override GlyphDefinition ReadOutline (int glyph)
		{
			// A new interpreter is made for each glyph, and it reads charstrings and subrs back
			// through this object.
			Type2CharStringInterpreter provider = new Type2CharStringInterpreter (this);
			return provider.GetOutline (glyph);
		}

		/// <summary>
		/// Returns the FDSelect entry for a glyph, or -1 for name-keyed fonts or a glyph out of
		/// range.
		/// </summary>
		internal int GetFontDictIndex (int glyph)
		{
			int result = -1;
			if (fontDictSelect != null) {
				if (glyph >= 0 && glyph < fontDictSelect.Length) {
					result = fontDictSelect [glyph];
				}
			}
			return result;
		}

		/// <summary>
		/// Indexes charstrings by glyph and gives null outside them.
		/// </summary>
		internal byte[] GetCharString (int glyph)
		{
			byte[] result = null;
			if (glyph >= 0) {
				if (glyph < charStrings.Count) {
					result = charStrings [glyph];
				}
			}
			return result;
		}

		/// <summary>
		/// With applyBias the Type 2 bias is added: 107 under 1240 subrs, 1131 under 33900, else
		/// 32768, so operand -107 with 100 subrs gives subr 0.
		/// </summary>
		internal byte[] GetGlobalSubr (int index, bool applyBias)
		{
			byte[] result = null;
			if (globalSubrs != null) {
				if (applyBias) {
					if (globalSubrs.Count < 1240) {
						index += 107;
					} else if (globalSubrs.Count < 33900) {
						index += 1131;
					} else {
						index += 32768;
					}
				}
				if (index >= 0 && index < globalSubrs.Count) {
					result = globalSubrs [index];
				}
			}
			return result;
		}

		/// <summary>
		/// A font dict index of 0 or more picks that dict's subrs, falling back to dict 0 when too
		/// large; a negative index uses the Top DICT's private subrs. Bias is the same as for
		/// global subrs.
		/// </summary>
		public byte[] GetLocalSubr (int fontDict, int index, bool applyBias)
		{
			byte[] result = null;
			if (fontDict >= 0) {
				if (fontDict >= fontDictLocalSubrs.Count) {
					fontDict = 0;
				}
				List<byte[]> subrs = fontDict < fontDictLocalSubrs.Count ? fontDictLocalSubrs [fontDict] : null;
				if (subrs != null) {
					if (applyBias) {
						if (subrs.Count < 1240) {
							index += 107;
						} else if (subrs.Count < 33900) {
							index += 1131;
						} else {
							index += 32768;
						}
					}
					if (index >= 0) {
						if (index < subrs.Count) {
							result = subrs [index];
						}
					}
				}
			} else if (localSubrs != null) {
				if (applyBias) {
					if (localSubrs.Count < 1240) {
						index += 107;
					} else if (localSubrs.Count < 33900) {
						index += 1131;
					} else {
						index += 32768;
					}
				}
				if (index >= 0) {
					if (index < localSubrs.Count) {
						result = localSubrs [index];
					}
				}
			}
			return result;
		}

		/// <summary>
		/// SIDs 0 to 390 name standard strings, and higher SIDs index the string INDEX from 391, so
		/// SID 391 is string 0; a SID past it gives null.
		/// </summary>
		internal string GetGlyphName (ushort glyph)
		{
			string name = null;
			ushort sid = charset.Sids [(int)glyph];
			if (sid > 390) {
				sid -= 391;
				if (sid < stringIndex.Count) {
					name = Encoding.UTF8.GetString (stringIndex [(int)sid], 0, stringIndex [(int)sid].Length);
				}
			} else {
				name = CffStandardData.StandardStrings [(int)sid];
			}
			return name;
		}

		/// <summary>
		/// Codes 256 and above give glyph 0; the encoding must have been read by Parse.
		/// </summary>
		internal override int GetGlyphForCode (int code)
		{
			int glyph = 0;
			if (code < 256) {
				glyph = encoding.Glyphs [code];
			}
			return glyph;
		}

		/// <summary>
		/// Linear search that decodes each glyph's name; returns 0, the .notdef glyph, when no name
		/// matches.
		/// </summary>
		internal override int GetGlyphForName (string name)
		{
			for (int glyph = 0; glyph < glyphCount && glyph < charset.Sids.Length; glyph++) {
				if (GetGlyphName ((ushort)glyph) == name) {
					return glyph;
				}
			}
			return 0;
		}

		/// <summary>
		/// Maps a code through the Standard Encoding SIDs to the first glyph with that SID, or -1
		/// when none matches; a code whose SID is 0 matches glyph 0.
		/// </summary>
		internal int GetStandardEncodingGlyph (int code)
		{
			if (charset.Sids != null) {
				if (code >= 0 && code <= 255) {
					int sid = CffStandardData.StandardEncodingSids [code];
					int glyph = 0;
					while (glyph < glyphCount && glyph < charset.Sids.Length) {
						if (charset.Sids [glyph] == sid) {
							return glyph;
						}
						glyph++;
					}
				}
			}
			return -1;
		}
	}
}
