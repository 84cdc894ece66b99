/*
 * Loads a Type 1 font program from a stream and serves its charstrings by character code or glyph
 * name. ReadProgram reads the cleartext part up to the eexec token and decrypts the rest. It then
 * parses FontMatrix, FontBBox and Encoding from the cleartext, and lenIV, Subrs and CharStrings
 * from the decrypted part, decrypting each charstring and subroutine once more on its own. The
 * resulting code-to-name tables and the subroutine and charstring maps are the state that
 * CharStringForCode, BuiltInCharStringForCode and Subr read. Every parse step reads its tokens
 * into one shared 1024-byte scratch buffer, so each token must be used before the next is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class Type1FontProgram : FontProgram
	{
		/// <summary>
		/// Set by ParseHeader when the Encoding entry names StandardEncoding; the default tables
		/// from the constructor are then left as they are.
		/// </summary>
		private bool encodingPredefined;
		/// <summary>
		/// Replaced only when the header's FontMatrix array holds at least six numbers; ReadProgram
		/// derives emUnits from its M11.
		/// </summary>
		private PdfMatrix fontMatrix;
		/// <summary>
		/// Scratch space for one token at a time; a token longer than 1024 bytes keeps only its
		/// first 1024 bytes, though the whole token is still skipped in the source.
		/// </summary>
		private byte[] writeBuffer;
		private string[] glyphNames;
		/// <summary>
		/// Table of 256 glyph names indexed by character code, exposed as EncodingVector; codes
		/// without a name hold .notdef.
		/// </summary>
		private string[] encodingItems;
		/// <summary>
		/// Count of leading bytes dropped from each decrypted charstring and subroutine: 4 unless
		/// the decrypted data gives lenIV, and a negative value makes Decrypt copy bytes without
		/// decrypting.
		/// </summary>
		private int subrsLenIV;
		/// <summary>
		/// Bad-character shift table for FindPattern, indexed by byte value and refilled on every
		/// call.
		/// </summary>
		private int[] shiftTable;
		/// <summary>
		/// Decrypted subroutines keyed by the index that follows dup in the Subrs array.
		/// </summary>
		private Dictionary<int, byte[]> subrsCharStrings;
		/// <summary>
		/// Decrypted charstrings keyed by glyph name without its leading slash.
		/// </summary>
		private Dictionary<string, byte[]> charStrings;
		private OtfEncodingRecordTable[] cmaps;

		internal Type1FontProgram()
		{
			fontMatrix = new PdfMatrix();

			writeBuffer = new byte[1024];
			shiftTable = new int[256];

			subrsLenIV = 4;

			subrsCharStrings = new Dictionary<int, byte[]>();
			charStrings = new Dictionary<string, byte[]>();

			glyphLookup = GlyphMapping.GlyphName;
			// Both tables start from the same defaults, so codes a custom Encoding does not name
			// keep their default names in each.
			SetupEncodings();
			SetupGlyphNames();
		}

		internal bool EncodingPredefined
		{
			get
			{
				return encodingPredefined;
			}
		}

		internal override string[] EncodingVector
		{
			get
			{
				return encodingItems;
			}
		}

		internal override OtfEncodingRecordTable[] CmapRecords
		{
			get
			{
				return cmaps;
			}
		}

		/// <summary>
		/// Recognizes a Type 1 font by either of two PostScript comment signatures anywhere in its
		/// first 24 bytes. The stream is left advanced by the bytes read, and when fewer than 24
		/// are available the rest of the array stays zero, so only the bytes actually read can form
		/// a match.
		/// </summary>
		internal static bool IsType1Font(Stream fontStream)
		{
			byte[] startAddress = new byte[24];

			var bytesRead = fontStream.Read(startAddress, 0, startAddress.Length);

			var str = Encoding.UTF8.GetString(startAddress, 0, startAddress.Length);

			if (str.IndexOf("%!FontType") == -1)
			{
				return str.IndexOf("%!PS-AdobeFont") != -1;
			}
			return true;
		}

		/// <summary>
		/// Builds the default code-to-name table: every code starts as .notdef and only the listed
		/// codes get names. ParseHeader keeps this table for StandardEncoding and overwrites single
		/// entries for a custom encoding.
		/// </summary>
		private void SetupEncodings()
		{
			encodingItems = new string[256];

			for (int i = 0; i < encodingItems.Length; i++)
			{
				encodingItems[i] = ".notdef";
			}

			encodingItems[32] = "space";
			encodingItems[33] = "exclam";
			encodingItems[34] = "quotedbl";
			encodingItems[35] = "numbersign";
			encodingItems[36] = "dollar";
			encodingItems[37] = "percent";
			encodingItems[38] = "ampersand";
			encodingItems[39] = "quoteright";
			encodingItems[40] = "parenleft";
			encodingItems[41] = "parenright";
			encodingItems[42] = "asterisk";
			encodingItems[43] = "plus";
			encodingItems[44] = "comma";
			encodingItems[45] = "hyphen";
			encodingItems[46] = "period";
			encodingItems[47] = "slash";
			encodingItems[48] = "zero";
			encodingItems[49] = "one";
			encodingItems[50] = "two";
			encodingItems[51] = "three";
			encodingItems[52] = "four";
			encodingItems[53] = "five";
			encodingItems[54] = "six";
			encodingItems[55] = "seven";
			encodingItems[56] = "eight";
			encodingItems[57] = "nine";
			encodingItems[58] = "colon";
			encodingItems[59] = "semicolon";
			encodingItems[60] = "less";
			encodingItems[61] = "equal";
			encodingItems[62] = "greater";
			encodingItems[63] = "question";
			encodingItems[64] = "at";
			encodingItems[65] = "A";
			encodingItems[66] = "B";
			encodingItems[67] = "C";
			encodingItems[68] = "D";
			encodingItems[69] = "E";
			encodingItems[70] = "F";
			encodingItems[71] = "G";
			encodingItems[72] = "H";
			encodingItems[73] = "I";
			encodingItems[74] = "J";
			encodingItems[75] = "K";
			encodingItems[76] = "L";
			encodingItems[77] = "M";
			encodingItems[78] = "N";
			encodingItems[79] = "O";
			encodingItems[80] = "P";
			encodingItems[81] = "Q";
			encodingItems[82] = "R";
			encodingItems[83] = "S";
			encodingItems[84] = "T";
			encodingItems[85] = "U";
			encodingItems[86] = "V";
			encodingItems[87] = "W";
			encodingItems[88] = "X";
			encodingItems[89] = "Y";
			encodingItems[90] = "Z";
			encodingItems[91] = "bracketleft";
			encodingItems[92] = "backslash";
			encodingItems[93] = "bracketright";
			encodingItems[94] = "asciicircum";
			encodingItems[95] = "underscore";
			encodingItems[96] = "quoteleft";
			encodingItems[97] = "a";
			encodingItems[98] = "b";
			encodingItems[99] = "c";
			encodingItems[100] = "d";
			encodingItems[101] = "e";
			encodingItems[102] = "f";
			encodingItems[103] = "g";
			encodingItems[104] = "h";
			encodingItems[105] = "i";
			encodingItems[106] = "j";
			encodingItems[107] = "k";
			encodingItems[108] = "l";
			encodingItems[109] = "m";
			encodingItems[110] = "n";
			encodingItems[111] = "o";
			encodingItems[112] = "p";
			encodingItems[113] = "q";
			encodingItems[114] = "r";
			encodingItems[115] = "s";
			encodingItems[116] = "t";
			encodingItems[117] = "u";
			encodingItems[118] = "v";
			encodingItems[119] = "w";
			encodingItems[120] = "x";
			encodingItems[121] = "y";
			encodingItems[122] = "z";
			encodingItems[123] = "braceleft";
			encodingItems[124] = "bar";
			encodingItems[125] = "braceright";
			encodingItems[126] = "asciitilde";
			encodingItems[161] = "exclamdown";
			encodingItems[162] = "cent";
			encodingItems[163] = "sterling";
			encodingItems[164] = "fraction";
			encodingItems[165] = "yen";
			encodingItems[166] = "florin";
			encodingItems[167] = "section";
			encodingItems[168] = "currency1";
			encodingItems[169] = "quotesingle";
			encodingItems[170] = "quotedblleft";
			encodingItems[171] = "guillemotleft";
			encodingItems[172] = "guilsinglleft";
			encodingItems[173] = "guilsinglright";
			encodingItems[174] = "fi";
			encodingItems[175] = "fl";
			encodingItems[177] = "endash";
			encodingItems[178] = "dagger";
			encodingItems[179] = "daggerdbl";
			encodingItems[180] = "periodcentered";
			encodingItems[182] = "paragraph";
			encodingItems[183] = "bullet";
			encodingItems[184] = "quotesinglbase";
			encodingItems[185] = "quotedblbase";
			encodingItems[186] = "quotedblright";
			encodingItems[187] = "guillemotright";
			encodingItems[188] = "ellipsis";
			encodingItems[189] = "perthousand";
			encodingItems[191] = "questiondown";
			encodingItems[193] = "grave";
			encodingItems[194] = "acute";
			encodingItems[195] = "circumflex";
			encodingItems[196] = "tilde";
			encodingItems[197] = "macron";
			encodingItems[198] = "breve";
			encodingItems[199] = "dotaccent";
			encodingItems[200] = "dieresis";
			encodingItems[202] = "ring";
			encodingItems[203] = "cedilla";
			encodingItems[205] = "hungarumlaut";
			encodingItems[206] = "ogonek";
			encodingItems[207] = "caron";
			encodingItems[208] = "emdash";
			encodingItems[225] = "AE";
			encodingItems[227] = "ordfeminine";
			encodingItems[232] = "Lslash";
			encodingItems[233] = "Oslash";
			encodingItems[234] = "OE";
			encodingItems[235] = "ordmasculine";
			encodingItems[241] = "ae";
			encodingItems[245] = "dotlessi";
			encodingItems[248] = "lslash";
			encodingItems[249] = "oslash";
			encodingItems[250] = "oe";
			encodingItems[251] = "germandbls";
		}

		/// <summary>
		/// Holds the same code-to-name map as encodingItems. BuiltInCharStringForCode reads this one and
		/// ParseHeader updates both together.
		/// </summary>
		private void SetupGlyphNames()
		{
			glyphNames = new string[256];

			for (int i = 0; i < glyphNames.Length; i++)
			{
				glyphNames[i] = ".notdef";
			}

			glyphNames[32] = "space";
			glyphNames[33] = "exclam";
			glyphNames[34] = "quotedbl";
			glyphNames[35] = "numbersign";
			glyphNames[36] = "dollar";
			glyphNames[37] = "percent";
			glyphNames[38] = "ampersand";
			glyphNames[39] = "quoteright";
			glyphNames[40] = "parenleft";
			glyphNames[41] = "parenright";
			glyphNames[42] = "asterisk";
			glyphNames[43] = "plus";
			glyphNames[44] = "comma";
			glyphNames[45] = "hyphen";
			glyphNames[46] = "period";
			glyphNames[47] = "slash";
			glyphNames[48] = "zero";
			glyphNames[49] = "one";
			glyphNames[50] = "two";
			glyphNames[51] = "three";
			glyphNames[52] = "four";
			glyphNames[53] = "five";
			glyphNames[54] = "six";
			glyphNames[55] = "seven";
			glyphNames[56] = "eight";
			glyphNames[57] = "nine";
			glyphNames[58] = "colon";
			glyphNames[59] = "semicolon";
			glyphNames[60] = "less";
			glyphNames[61] = "equal";
			glyphNames[62] = "greater";
			glyphNames[63] = "question";
			glyphNames[64] = "at";
			glyphNames[65] = "A";
			glyphNames[66] = "B";
			glyphNames[67] = "C";
			glyphNames[68] = "D";
			glyphNames[69] = "E";
			glyphNames[70] = "F";
			glyphNames[71] = "G";
			glyphNames[72] = "H";
			glyphNames[73] = "I";
			glyphNames[74] = "J";
			glyphNames[75] = "K";
			glyphNames[76] = "L";
			glyphNames[77] = "M";
			glyphNames[78] = "N";
			glyphNames[79] = "O";
			glyphNames[80] = "P";
			glyphNames[81] = "Q";
			glyphNames[82] = "R";
			glyphNames[83] = "S";
			glyphNames[84] = "T";
			glyphNames[85] = "U";
			glyphNames[86] = "V";
			glyphNames[87] = "W";
			glyphNames[88] = "X";
			glyphNames[89] = "Y";
			glyphNames[90] = "Z";
			glyphNames[91] = "bracketleft";
			glyphNames[92] = "backslash";
			glyphNames[93] = "bracketright";
			glyphNames[94] = "asciicircum";
			glyphNames[95] = "underscore";
			glyphNames[96] = "quoteleft";
			glyphNames[97] = "a";
			glyphNames[98] = "b";
			glyphNames[99] = "c";
			glyphNames[100] = "d";
			glyphNames[101] = "e";
			glyphNames[102] = "f";
			glyphNames[103] = "g";
			glyphNames[104] = "h";
			glyphNames[105] = "i";
			glyphNames[106] = "j";
			glyphNames[107] = "k";
			glyphNames[108] = "l";
			glyphNames[109] = "m";
			glyphNames[110] = "n";
			glyphNames[111] = "o";
			glyphNames[112] = "p";
			glyphNames[113] = "q";
			glyphNames[114] = "r";
			glyphNames[115] = "s";
			glyphNames[116] = "t";
			glyphNames[117] = "u";
			glyphNames[118] = "v";
			glyphNames[119] = "w";
			glyphNames[120] = "x";
			glyphNames[121] = "y";
			glyphNames[122] = "z";
			glyphNames[123] = "braceleft";
			glyphNames[124] = "bar";
			glyphNames[125] = "braceright";
			glyphNames[126] = "asciitilde";
			glyphNames[161] = "exclamdown";
			glyphNames[162] = "cent";
			glyphNames[163] = "sterling";
			glyphNames[164] = "fraction";
			glyphNames[165] = "yen";
			glyphNames[166] = "florin";
			glyphNames[167] = "section";
			glyphNames[168] = "currency1";
			glyphNames[169] = "quotesingle";
			glyphNames[170] = "quotedblleft";
			glyphNames[171] = "guillemotleft";
			glyphNames[172] = "guilsinglleft";
			glyphNames[173] = "guilsinglright";
			glyphNames[174] = "fi";
			glyphNames[175] = "fl";
			glyphNames[177] = "endash";
			glyphNames[178] = "dagger";
			glyphNames[179] = "daggerdbl";
			glyphNames[180] = "periodcentered";
			glyphNames[182] = "paragraph";
			glyphNames[183] = "bullet";
			glyphNames[184] = "quotesinglbase";
			glyphNames[185] = "quotedblbase";
			glyphNames[186] = "quotedblright";
			glyphNames[187] = "guillemotright";
			glyphNames[188] = "ellipsis";
			glyphNames[189] = "perthousand";
			glyphNames[191] = "questiondown";
			glyphNames[193] = "grave";
			glyphNames[194] = "acute";
			glyphNames[195] = "circumflex";
			glyphNames[196] = "tilde";
			glyphNames[197] = "macron";
			glyphNames[198] = "breve";
			glyphNames[199] = "dotaccent";
			glyphNames[200] = "dieresis";
			glyphNames[202] = "ring";
			glyphNames[203] = "cedilla";
			glyphNames[205] = "hungarumlaut";
			glyphNames[206] = "ogonek";
			glyphNames[207] = "caron";
			glyphNames[208] = "emdash";
			glyphNames[225] = "AE";
			glyphNames[227] = "ordfeminine";
			glyphNames[232] = "Lslash";
			glyphNames[233] = "Oslash";
			glyphNames[234] = "OE";
			glyphNames[235] = "ordmasculine";
			glyphNames[241] = "ae";
			glyphNames[245] = "dotlessi";
			glyphNames[248] = "lslash";
			glyphNames[249] = "oslash";
			glyphNames[250] = "oe";
			glyphNames[251] = "germandbls";
		}

		/// <summary>
		/// Identity mapping: a glyph id here is the character code itself, which is what
		/// CharStringForCode and BuiltInCharStringForCode index by.
		/// </summary>
		internal override int GetGlyphForCode(int value)
		{
			return value;
		}

		/// <summary>
		/// Each call creates a fresh interpreter bound to this font program.
		/// </summary>
		protected override GlyphDefinition ReadOutline(int gid)
		{
			Type1CharStringInterpreter glyphReader = new Type1CharStringInterpreter(this);
			return glyphReader.GetOutline(gid);
		}

		/// <summary>
		/// Linear search returning the first code whose name in encodingVector equals name; if
		/// encodingVector[65] is "A", "A" gives 65. An unknown name yields 0, the same result as a
		/// name found at code 0.
		/// </summary>
		internal override int GetGlyphForName(string name)
		{
			int glyphIndex = 0;

			for (int i = 0; i < encodingVector.Length; i++)
			{
				if (encodingVector[i] == name)
				{
					glyphIndex = i;
					break;
				}
			}

			return glyphIndex;
		}

		/// <summary>
		/// Maps the code to a glyph name through encodingVector and then to its decrypted
		/// charstring. Returns null for codes outside 0–255 or the vector, for a null name, or for
		/// a name with no charstring.
		/// </summary>
		internal byte[] CharStringForCode(int index)
		{
			byte[] charStringBuffer = null;

			if (index >= 0 && index < 256 && index < encodingVector.Length)
			{
				string name = encodingVector[index];
				if (name != null)
				{
					charStrings.TryGetValue(name, out charStringBuffer);
				}
			}

			return charStringBuffer;
		}

		/// <summary>
		/// Same lookup, but through glyphNames, which holds the names from the font's own Encoding
		/// entries, instead of encodingVector.
		/// </summary>
		internal byte[] BuiltInCharStringForCode(int index)
		{
			byte[] charStringBuffer = null;

			if (index >= 0 && index < glyphNames.Length)
			{
				string name = glyphNames[index];
				if (name != null)
				{
					charStrings.TryGetValue(name, out charStringBuffer);
				}
			}

			return charStringBuffer;
		}

		/// <summary>
		/// Returns the decrypted subroutine stored under that index, or null if the font defined
		/// none there.
		/// </summary>
		internal byte[] Subr(int subrsIndex)
		{
			byte[] charStringBuffer = null;

			subrsCharStrings.TryGetValue(subrsIndex, out charStringBuffer);

			return charStringBuffer;
		}

		internal void ReadProgram(Stream source)
		{
			// The cleartext part must fit in 16384 bytes; ReadHeader stops at that size even if
			// eexec has not been seen.
			byte[] headerBuffer = new byte[16384];

			int headerLength = ReadHeader(source, headerBuffer);

			// At most 256000 bytes of the encrypted part are read; anything past that is never
			// parsed.
			var dataBuffer = new byte[256000];

			var dataLength = ReadEncryptedData(source, dataBuffer);

			var dataStart = 0;

			// A leading 128 followed by segment type 1 or 2 is a PFB segment header, and its six
			// bytes (marker, type and a four-byte length) are skipped before decryption.
			if (dataBuffer[0] == 128)
			{
				if (dataBuffer[1] == 1 || dataBuffer[1] == 2)
				{
					dataStart = 6;
				}
			}

			// The whole eexec section is decrypted with key 55665, dropping four leading bytes
			// regardless of lenIV, since lenIV can only be read after this step.
			dataBuffer = Decrypt(dataBuffer, dataStart, dataLength, 55665, 4);

			dataLength = dataBuffer.Length;

			// The cleartext header is parsed only now; its Encoding entries go into both
			// encodingItems and glyphNames.
			ParseHeader(headerBuffer, headerLength);
			// Must run before the Subrs and CharStrings parsers, because both decrypt their
			// entries using subrsLenIV.
			ParseLenIV(dataBuffer, dataLength);
			AddSubrsSubItem(dataBuffer, dataLength);
			AddCharString(dataBuffer, dataLength);

			// Counts distinct glyph names, since a repeated name overwrites its earlier
			// charstring.
			glyphCount = charStrings.Count;

			if (fontMatrix == null)
			{
				emUnits = 1000;
			}
			else
			{
				// Units per em are the reciprocal of the matrix's x scale, rounded: M11 = 0.001
				// gives 1000.5, which the cast truncates to 1000.
				emUnits = (ushort)(1d / fontMatrix.M11 + 0.5d);
			}

			// A single Windows Unicode cmap record (platform 3, encoding 1) is reported, and it
			// also becomes cmapRecord.
			cmaps = new OtfEncodingRecordTable[] { new OtfEncodingRecordTable()
			{
				PlatformID = 3,
				EncodingID = 1,
				Encoding = PdfFontEncoding.Unicode,
			} };

			cmapRecord = cmaps[0];
		}

		/// <summary>
		/// Copies bytes into target until the last five bytes read spell eexec, the buffer fills,
		/// or the stream ends, and returns the stopping index. On a match the final 'c' is stored
		/// but not counted, and the stream is left just after eexec for ReadEncryptedData.
		/// </summary>
		private int ReadHeader(Stream source, byte[] target)
		{
			var index = 0;

			while (index < target.Length)
			{
				int nextByte = source.ReadByte();

				if (nextByte == -1)
				{
					break;
				}

				target[index] = (byte)nextByte;

				// Only a 'c' can end the token, so the backward comparison runs just on those
				// bytes.
				if (target[index] == 'c')
				{
					var tokenBytes = "eexec";
					var tokenIndex = 4;
					var tIndex = index;
					var tokenMatches = true;

					for (; tIndex >= 0 && tokenIndex >= 0; tIndex--, tokenIndex--)
					{
						if (target[tIndex] != tokenBytes[tokenIndex])
						{
							tokenMatches = false;
							break;
						}
					}

					// A tokenIndex above zero means the start of the buffer was reached before the
					// whole token could be compared.
					if (tokenIndex > 0)
					{
						tokenMatches = false;
					}

					if (tokenMatches)
					{
						break;
					}
				}

				index++;
			}

			return index;
		}

		/// <summary>
		/// Skips spaces and line breaks after eexec, steps back one byte so the first data byte is
		/// read again, then reads the rest of the stream up to the buffer's size. The stream must
		/// support Position and Length.
		/// </summary>
		private int ReadEncryptedData(Stream source, byte[] buffer)
		{
			//skip whitespace characters

			var value = source.ReadByte();

			while (value == ' ' || value == '\n' || value == '\r')
			{
				value = source.ReadByte();
			}

			source.Position = source.Position - 1;

			var count = (int)(source.Length - source.Position);

			int num = source.Read(buffer, 0, Math.Min(count, buffer.Length));

			return num;
		}

		/// <summary>
		/// Decrypts data[start, start + length): each plain byte is the cipher byte XOR bits 8–15
		/// of the running key, and the key then becomes (cipher + key) * 52845 + 22719. The first
		/// subrsLenIV plain bytes are dropped, so 10 cipher bytes with lenIV 4 give 6 bytes; a
		/// negative lenIV copies the range unchanged.
		/// </summary>
		private byte[] Decrypt(byte[] data, int start, int length, int key, int subrsLenIV)
		{
			byte[] decoded = null;

			if (start < 0)
			{
				start = 0;
			}

			// Clamps the range to the array, so a start past the end gives an empty result rather
			// than an exception.
			length = start >= data.Length ? 0 : Math.Max(0, Math.Min(length, data.Length - start));

			if (subrsLenIV >= 0)
			{
				decoded = new byte[Math.Max(0, length - subrsLenIV)];

				int code = 52845;
				int val = 22719;
				// The key is never reduced to 16 bits and needs no reduction: bits 8–15 of each
				// sum and product depend only on the key's low 16 bits, and long overflow wraps
				// without changing them.
				long index = key;

				for (int i = start; i < start + length; i++)
				{
					if (i - start >= subrsLenIV)
					{
						decoded[i - start - subrsLenIV] = (byte)((ulong)data[i] ^ (uint)(index >> 8));
					}
					index = (data[i] + index) * code + val;
				}
			}
			else
			{
				decoded = new byte[length];

				if (length > 0)
				{
					System.Buffer.BlockCopy(data, start, decoded, 0, length);
				}
			}

			return decoded;
		}

		/// <summary>
		/// Boyer-Moore search with a bad-character table for an ASCII pattern, returning the index
		/// of the first byte of the first match, or -1. Comparison runs backwards from the
		/// pattern's end; on a mismatch the window moves by the larger of the table shift for the
		/// mismatched byte and the number of bytes already matched plus one.
		/// </summary>
		private int FindPattern(byte[] bytes, int start, int end, string pattern)
		{
			for (int i = 0; i < 256; i++)
			{
				shiftTable[i] = pattern.Length;
			}

			for (int i = 1; i <= pattern.Length; i++)
			{
				// Each pattern character's shift is its distance from the pattern's last position,
				// with the last occurrence winning; for /Subrs, 's' gets 0 and 'r' gets 1, and
				// absent bytes keep the full length.
				shiftTable[(int)pattern[i - 1]] = pattern.Length - i;
			}

			int M = pattern.Length;
			int N = bytes.Length;

			if (M == 0 || M > N)
			{
				return -1;
			}

			int i2, j;
			i2 = M;
			j = i2;

			do
			{
				if (bytes[i2 - 1] == pattern[j - 1])
				{
					i2 = i2 - 1;
					j = j - 1;
				}
				else
				{
					if (M - j + 1 > shiftTable[bytes[i2 - 1]])
					{
						i2 = i2 + M - j + 1;
					}
					else
					{
						i2 = i2 + shiftTable[bytes[i2 - 1]];
					}
					j = M;
				}
			} while (j >= 1 && i2 <= N);

			// When j reaches 0, i2 sits on the match's first byte; a value at or beyond N means
			// the window ran off the end.
			if (i2 >= N)
			{
				return -1;
			}

			return i2;
		}

		/// <summary>
		/// Skips spaces, CR and LF, then copies the next run of other bytes into output and returns
		/// the index just after that run. Bytes beyond output's size are consumed but dropped,
		/// outputCount is 0 when the buffer ends first, and tabs are not separators.
		/// </summary>
		private int ReadToken(byte[] buffer, int index, int bufferLength, byte[] output, out int outputCount)
		{
			outputCount = 0;

			while (index < bufferLength && (buffer[index] == ' ' || buffer[index] == '\r' || buffer[index] == '\n'))
			{
				index++;
			}

			while (index < bufferLength && buffer[index] != ' ' && buffer[index] != '\r' && buffer[index] != '\n')
			{
				if (outputCount < output.Length)
				{
					output[outputCount] = buffer[index];
					outputCount++;
				}
				index++;
			}

			return index;
		}

		/// <summary>
		/// Tokenizes like ReadToken, then reads the token as decimal digits from the last one back,
		/// weighting each by a growing power of ten: "123" gives 3 + 20 + 100 = 123. No sign is
		/// handled, and an empty token gives 0.
		/// </summary>
		private int ReadInteger(byte[] buffer, int index, int bufferLength, byte[] output, out int value)
		{
			int count = 0;

			while (index < bufferLength && (buffer[index] == ' ' || buffer[index] == '\r' || buffer[index] == '\n'))
			{
				index++;
			}

			while (index < bufferLength && buffer[index] != ' ' && buffer[index] != '\r' && buffer[index] != '\n')
			{
				if (count < output.Length)
				{
					output[count] = buffer[index];
					count++;
				}
				index++;
			}

			value = 0;
			count--;
			var currentMultiplier = 1;

			while (count >= 0)
			{
				value = value + (output[count] - 48) * currentMultiplier;
				currentMultiplier *= 10;
				count--;
			}

			return index;
		}

		/// <summary>
		/// Reads whitespace-separated numbers after an optional charStart until a token ends in
		/// charEnd, parsing each with the invariant culture. For "[0.001 0 0 0.001 0 0]" the last
		/// token "0]" loses its bracket and six values result; a token that fails to parse adds 0.
		/// </summary>
		private double[] ReadArray(byte[] buffer, int index, int bufferLength, char charStart, char charEnd)
		{
			List<double> list = new List<double>();

			var length = 0;

			var val = 0d;

			var finished = false;

			while (index < bufferLength && (buffer[index] == ' ' || buffer[index] == '\r' || buffer[index] == '\n'))
			{
				index++;
			}

			if (index < bufferLength)
			{
				if (buffer[index] == charStart)
				{
					index++;
				}

				do
				{
					index = ReadToken(buffer, index, bufferLength, this.writeBuffer, out length);

					// A token that reaches the end of the buffer is dropped, together with
					// anything after it.
					if (length == 0 || index >= bufferLength)
					{
						break;
					}

					// The closing character counts only as a token's last byte; a lone closing
					// character ends the array without adding a value.
					if (this.writeBuffer[length - 1] == charEnd)
					{
						length--;
						if (length == 0)
						{
							break;
						}
						finished = true;
					}

					double.TryParse(Encoding.UTF8.GetString(this.writeBuffer, 0, length),
						NumberStyles.Float, CultureInfo.InvariantCulture, out val);

					list.Add(val);
				} while (!finished);
			}

			return list.ToArray();
		}

		/// <summary>
		/// Compares the first bufferLength bytes with str character by character; lengths must
		/// match, so "dupx" does not equal "dup".
		/// </summary>
		private bool Equals(byte[] bytes, int bufferLength, string str)
		{
			if (bufferLength != str.Length)
			{
				return false;
			}

			for (int i = 0; i < bufferLength; i++)
			{
				if (bytes[i] != str[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Pulls FontMatrix, FontBBox and Encoding from the cleartext header, each from the first
		/// occurrence of its key; a missing key or a short array leaves the current matrix, box or
		/// tables in place.
		/// </summary>
		private void ParseHeader(byte[] source, int sourceLength)
		{
			int length = 0;

			int index2 = 0;

			int index = FindPattern(source, 0, sourceLength, "/FontMatrix");

			if (index != -1)
			{
				var values = ReadArray(source, index + "/FontMatrix".Length, sourceLength, '[', ']');
				if (values.Length >= 6)
					fontMatrix = new PdfMatrix(values[0], values[1], values[2], values[3], values[4], values[5]);
			}

			index = FindPattern(source, 0, sourceLength, "/FontBBox");

			if (index != -1)
			{
				var bboxStart = index + "/FontBBox".Length;
				while (bboxStart < sourceLength && (source[bboxStart] == ' ' || source[bboxStart] == '\r' || source[bboxStart] == '\n'))
				{
					bboxStart++;
				}
				// The bounding box may be written in braces or in brackets, and the closing
				// character is chosen to match the opening one.
				var braces = bboxStart < sourceLength && source[bboxStart] == '{';
				var values = ReadArray(source, bboxStart, sourceLength, braces ? '{' : '[', braces ? '}' : ']');
				if (values.Length >= 4)
					fontBoundingBox = new BoundingBox(values[0], values[1], values[2], values[3]);
			}

			index = FindPattern(source, 0, sourceLength, "/Encoding");

			if (index != -1)
			{
				index2 = ReadToken(source, index + "/Encoding".Length, sourceLength, this.writeBuffer, out length);

				int state = -1;

				int item = 0;

				// StandardEncoding keeps the default tables; any other name fails the count parse
				// below, so max stays 0 and the tables are also left unchanged.
				encodingPredefined = Equals(this.writeBuffer, length, "StandardEncoding");

				if (!encodingPredefined)
				{
					int max = 0;
					int.TryParse(Encoding.UTF8.GetString(this.writeBuffer, 0, length),
						NumberStyles.Float, CultureInfo.InvariantCulture, out max);

					if (max > 0)
					{
						// State machine over "dup code /name put" entries: dup sets state 1, a
						// code within the tables sets state 2, and the next token, minus its
						// slash, becomes that code's name in both tables. For "dup 65 /A put",
						// code 65 becomes "A"; readonly seen outside an entry ends the scan.
						while (true)
						{
							index2 = ReadToken(source, index2, sourceLength, this.writeBuffer, out length);

							if (length == 0 || index2 >= sourceLength)
							{
								break;
							}

							// dup is tested first, so it restarts an entry even in the middle of
							// one.
							if (Equals(this.writeBuffer, length, "dup"))
							{
								state = 1;
							}
							else if (state == 1)
							{
								if (int.TryParse(Encoding.UTF8.GetString(this.writeBuffer, 0, length),
									NumberStyles.Float, CultureInfo.InvariantCulture, out item)
									&& item >= 0 && item < encodingItems.Length && item < glyphNames.Length)
								{
									state = 2;
								}
							}
							else if (state == 2)
							{
								var name = Encoding.UTF8.GetString(this.writeBuffer, 0, length);
								encodingItems[item] = name.Substring(1); //remove '/'
								glyphNames[item] = name.Substring(1); //remove '/'
								state = -1;
							}
							else if (Equals(this.writeBuffer, length, "readonly"))
							{
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the number after /lenIV into subrsLenIV. If the key is absent the default 4 stays,
		/// but a token that is not an integer sets it to 0, because TryParse writes 0 on failure.
		/// </summary>
		private void ParseLenIV(byte[] bytes, int bufferLength)
		{
			int index = FindPattern(bytes, 0, bufferLength, "/lenIV");

			if (index == -1)
			{
				return;
			}

			// Six is the length of /lenIV.
			index += 6;

			int count;
			ReadToken(bytes, index, bufferLength, this.writeBuffer, out count);

			if (count > 0)
			{
				int.TryParse(Encoding.UTF8.GetString(this.writeBuffer, 0, count),
					NumberStyles.Float, CultureInfo.InvariantCulture, out subrsLenIV);
			}
		}

		/// <summary>
		/// Reads the subroutine count after /Subrs, scans forward to the first dup token, then
		/// calls AddSubrsItem once per announced subroutine, each call advancing index past one
		/// entry.
		/// </summary>
		private void AddSubrsSubItem(byte[] bytes, int bufferLength)
		{
			int index = FindPattern(bytes, 0, bufferLength, "/Subrs");

			if (index == -1)
			{
				return;
			}

			index += 6;

			int length;

			index = ReadInteger(bytes, index, bufferLength, this.writeBuffer, out length);

			int count = 0;

			bool lineFound = false;

			do
			{
				index = ReadToken(bytes, index, bufferLength, this.writeBuffer, out count);

				if (count == 0 || index >= bufferLength)
				{
					break;
				}

				lineFound = Equals(this.writeBuffer, count, "dup");
			} while (!lineFound);

			if (lineFound)
			{
				// ReadToken left index just after dup, so stepping back its three bytes lets
				// AddSubrsItem read the dup itself.
				index -= 3;

				for (int i = 0; i < length && index < bufferLength; i++)
				{
					AddSubrsItem(bytes, bufferLength, ref index);
				}
			}
		}

		/// <summary>
		/// Parses one "dup index length operator data" entry: the token after the length is skipped
		/// along with one separator byte, then length bytes are decrypted with key 4330 and stored
		/// under the index. A repeated index replaces the earlier entry.
		/// </summary>
		private void AddSubrsItem(byte[] bytes, int bufferLength, ref int start)
		{
			int count;

			start = ReadToken(bytes, start, bufferLength, this.writeBuffer, out count);

			if (count == 0 || start >= bufferLength)
				return;

			// A token other than dup is consumed, and that pass still counts toward the loop in
			// AddSubrsSubItem.
			if (!Equals(this.writeBuffer, count, "dup"))
				return;

			int subindex;
			start = ReadInteger(bytes, start, bufferLength, this.writeBuffer, out subindex);

			if (subindex >= 0)
			{
				int length;

				start = ReadInteger(bytes, start, bufferLength, this.writeBuffer, out length);

				if (length > 0)
				{
					start = ReadToken(bytes, start, bufferLength, this.writeBuffer, out count);
					start = start + 1;

					// The data length is clamped to what remains, so a truncated buffer yields a
					// shorter subroutine instead of an exception.
					length = Math.Min(length, Math.Max(0, bufferLength - start));

					var decoded = Decrypt(bytes, start, length, 4330, subrsLenIV);

					this.subrsCharStrings[subindex] = decoded;

					start = start + length;

					// Skips whatever follows the data on its line, so the next call starts at the
					// line break and ReadToken moves on to the next dup.
					while (start < bufferLength && bytes[start] != '\n' && bytes[start] != '\r')
					{
						start = start + 1;
					}
				}
			}
		}

		/// <summary>
		/// Reads the glyph count after /CharStrings, moves to the first '/', then parses that many
		/// entries.
		/// </summary>
		private void AddCharString(byte[] bytes, int bufferLength)
		{
			int index = FindPattern(bytes, 0, bufferLength, "/CharStrings");

			if (index == -1)
			{
				return;
			}

			// Twelve is the length of /CharStrings.
			index += 12;

			int length;

			index = ReadInteger(bytes, index, bufferLength, this.writeBuffer, out length);

			while (index < bufferLength && bytes[index] != '/')
			{
				index++;
			}

			for (int i = 0; i < length && index < bufferLength; i++)
			{
				AddCharStringItem(bytes, bufferLength, ref index);
			}
		}

		/// <summary>
		/// Parses one "/name length operator data operator" entry and stores the decrypted
		/// charstring under the name without its slash. It expects startIndex on the '/' and leaves
		/// it on the next non-whitespace byte; if that byte is not '/', this call and every later
		/// call in the loop return without moving.
		/// </summary>
		private void AddCharStringItem(byte[] bytes, int bufferLength, ref int startIndex)
		{
			if (startIndex >= bytes.Length)
				return;

			if (bytes[startIndex] != '/')
				return;

			int count;

			startIndex = ReadToken(bytes, startIndex, bufferLength, this.writeBuffer, out count);

			var glyphName = Encoding.UTF8.GetString(this.writeBuffer, 0, count);

			glyphName = glyphName.Substring(1); //remove '/'

			int subrsLength;

			startIndex = ReadInteger(bytes, startIndex, bufferLength, this.writeBuffer, out subrsLength);

			startIndex = ReadToken(bytes, startIndex, bufferLength, this.writeBuffer, out count);

			// One separator byte sits between the operator and the binary data.
			startIndex = startIndex + 1;

			subrsLength = Math.Max(0, Math.Min(subrsLength, bufferLength - startIndex));

			var decoded = Decrypt(bytes, startIndex, subrsLength, 4330, subrsLenIV);

			charStrings[glyphName] = decoded;

			startIndex = startIndex + subrsLength;

			// Consumes the single token that closes the entry.
			startIndex = ReadToken(bytes, startIndex, bufferLength, this.writeBuffer, out count);

			while (startIndex < bufferLength && (bytes[startIndex] == ' ' || bytes[startIndex] == '\r' || bytes[startIndex] == '\n'))
			{
				startIndex = startIndex + 1;
			}
		}
	}
}
