/*
 * Maps character codes to CIDs, using segments of consecutive codes plus a shared table of ushort
 * values. A map is produced by Parse, which reads the codespace, cidchar and cidrange sections of
 * a CMap stream, by CreateIdentity, or by the builders that GetPredefined picks by name. Parse and
 * CreateIdentity finish with SortAndMerge, which sorts segments by Low and coalesces adjacent
 * ones, because Lookup and LookupAll binary-search that order. ReadCode splits a byte string into
 * codes using the codespace ranges, and the lookups turn each code into CIDs, falling back to
 * UseCMap when no segment matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Render.NetStandard {
	internal partial class CMap {
		private string name;
		/// <summary>
		/// Fallback map that Lookup and LookupAll consult when no segment of this map covers the
		/// code.
		/// </summary>
		private CMap useCMap;
		private bool isHorizontal;
		private List<CodeSpaceRange> codespaceRanges;
		/// <summary>
		/// Lookup and LookupAll binary-search this list by Low, so it must be sorted by
		/// SortAndMerge before any lookup.
		/// </summary>
		private List<CMapSegment> mappings;
		/// <summary>
		/// Shared table: outputMap segments index it by Cid plus the code's offset, and
		/// containerSet segments store at Cid a count followed by that many entries.
		/// </summary>
		private List<ushort> values;

		internal CMap(){
			codespaceRanges = new List<CodeSpaceRange>();
			mappings = new List<CMapSegment>();
			values = new List<ushort>();
		}
#region properties
		internal string Name {
			get { return name; }
			set { name = value; }
		}
		internal CMap UseCMap{
			get { return useCMap; }
			set { useCMap = value; }
		}
		internal bool IsHorizontal{
			get { return isHorizontal; }
			set { isHorizontal = value; }
		}
		internal List<CodeSpaceRange> CodespaceRanges{
			get { return codespaceRanges; }
		}
		internal List<CMapSegment> Mappings{
			get { return mappings; }
		}
		internal List<ushort> Values{
			get { return values; }
		}
#endregion		
		/// <summary>
		/// Caps the table at 65536 entries so that every index fits a ushort Cid; past the cap it
		/// returns false, and SortAndMerge then copies the segment without merging it.
		/// </summary>
		private bool AddValue(ushort value) {
			if (values.Count >= 65536) {
				return false;
			}
			values.Add(value);
			return true;
		}

		/// <summary>
		/// Records codes low..high as one segment whose Cid belongs to low, and ignores an inverted
		/// range. A range wider than 16383 is split recursively into a piece of span 16383 and a
		/// rest that starts at low+16383 with cid+16383; for example, 0..40000 yields 0..16383,
		/// then 16383..32766 with cid+16383, then 32766..40000 with cid+32766.
		/// </summary>
		internal void AddMapping(ushort low, ushort high, CommandHelper kind, ushort cid) {
			if (low > high) return;
			if (high - low > 16383) {
				AddMapping(low, (ushort) (low + 16383), kind, cid);
				AddMapping((ushort) (low + 16383), high, kind, (ushort) (cid + 16383));
				return;
			}
			CMapSegment option = new CMapSegment();
			option.Low = low;
			option.Span = (ushort) (high - low);
			option.Kind = kind;
			option.Cid = cid;
			mappings.Add(option);
		}
		/// <summary>
		/// A one-code range becomes an address segment and a wider one becomes previousAddress; in
		/// both, a code maps to cid plus its offset from low.
		/// </summary>
		internal void AddRange(ushort low, ushort high, ushort cid){
			ushort lo = low;
			ushort hi = high;
			AddMapping(lo, hi, (high - low) == 0 ? CommandHelper.address : CommandHelper.previousAddress, cid);
		}
		/// <summary>
		/// Sorts by Low, then compacts in place: j is the last kept segment and k the next
		/// candidate, and each candidate is either folded into slot j or copied to slot j+1. Only
		/// segments whose codes directly follow slot j are merge candidates; any gap copies the
		/// candidate unchanged.
		/// </summary>
		internal void SortAndMerge() {
			if (mappings.Count <= 1) {
				return;
			}
			mappings.Sort(CMapSegment.CompareByLow);
			int j = 0;
			CMapSegment prevDescr = mappings[j];
			int k = 1;
			CMapSegment descr = mappings[k];
			while (k < mappings.Count) {
				descr = mappings[k];
				// containerSet segments are never merged; they are moved forward as they are.
				if (descr.Kind == CommandHelper.containerSet) {
					mappings[++j] = mappings[k];
				} else if (mappings[j].High + 1 == mappings[k].Low) {
					// The CIDs also continue the run: j covering 10..12 with cid 100 and k
					// starting at 13 with cid 103 pass, since 12-10+100+1 = 103.
					if ((mappings[j].High - mappings[j].Low + mappings[j].Cid + 1) == mappings[k].Cid) {
						// A run of direct segments becomes one previousAddress range, so
						// 10..12→100 followed by 13..15→103 becomes 10..15→100.
						if ((mappings[j].Kind == CommandHelper.address || mappings[j].Kind == CommandHelper.previousAddress)) {
							// Merged spans keep to the same 16383 limit that AddMapping
							// enforces when it splits a range.
							if (mappings[k].High - mappings[j].Low <= 16383) {
								mappings[j].Kind = CommandHelper.previousAddress;
								mappings[j].Span = (ushort) (mappings[k].High - mappings[j].Low);
								k++;
								continue;
							}
						}
						// An outputMap segment absorbs a following single code by appending that
						// code's CID to the value table and widening its span by one.
						if ((mappings[j].Kind == CommandHelper.outputMap)) {
							if (mappings[k].Kind == CommandHelper.address) {
								if (mappings[k].High - mappings[j].Low <= 16383) {
									if(AddValue(mappings[k].Cid)){
										mappings[j].Span = (ushort) (mappings[k].High - mappings[j].Low);
										k++;
										continue;
									}
									else{
										mappings[++j] = mappings[k];
										k++;
										continue;
									}
								}
							}
						}
						// A range that follows an outputMap segment starts a new slot instead of
						// being folded in.
						if ((mappings[j].Kind == CommandHelper.outputMap)) {
							if (mappings[k].Kind == CommandHelper.previousAddress) {
								mappings[++j] = mappings[k];
								k++;
								continue;
							}
						}
						mappings[++j] = mappings[k];
					} else {
						// Two adjacent single codes with unrelated CIDs become an outputMap
						// segment whose Cid indexes their two new table entries. Codes 20 and 21
						// with CIDs 500 and 7 give 20..21 with Cid at the index of 500, so
						// Lookup(21) reads 7.
						if (mappings[j].Kind == CommandHelper.address) {
							if (mappings[k].Kind == CommandHelper.address) {
								int count = values.Count;
								// The two codes become one table entry only when both values
								// could be appended.
								if (AddValue(mappings[j].Cid) && AddValue(mappings[k].Cid)) {
									mappings[j].Kind = CommandHelper.outputMap;
									mappings[j].Span = (ushort)(mappings[k].High - mappings[j].Low);
									mappings[j].Cid = (ushort) (values.Count - 2);
									k++;
									continue;
								} else{
									mappings[++j] = mappings[k];
									k++;
									continue;
								}
							}
						}
						// As in the continuing-CID case, an outputMap segment absorbs the next
						// single code by appending its CID, within the span limit of 16383.
						if ((mappings[j].Kind == CommandHelper.outputMap)) {
							if (mappings[k].Kind == CommandHelper.address) {
								if (mappings[k].High - mappings[j].Low <= 16383) {
									if(AddValue(mappings[k].Cid)){
										mappings[j].Span = (ushort)(mappings[k].High - mappings[j].Low);
										k++;
										continue;
									}
									else{
										mappings[++j] = mappings[k];
										k++;
										continue;
									}
								}
							}
						}
						mappings[++j] = mappings[k];
					}
				} else {
					mappings[++j] = mappings[k];
				}

				k++;
			}
		}
		/// <summary>
		/// Reads one big-endian code of 1 to 4 bytes. After each byte, it looks for a codespace
		/// range of that byte length that contains the code so far, and returns at the first match.
		/// For bytes 81 40 with a two-byte range 8140..9FFC and no one-byte range covering 81, it
		/// returns 0x8140 with length 2. With no match, it reports one byte consumed and returns 0.
		/// </summary>
		internal int ReadCode(byte[] data, int offset, out int length) {
			int code = 0;
			{
				int i, j;
				int key = Math.Min(data.Length - offset, 4);
				for (j = 0; j < key; j++) {
					code = (code << 8) | data[j + offset];
					for (i = 0; i < codespaceRanges.Count; i++) {
						if (codespaceRanges[i].CodeLength == (j + 1) && code >= codespaceRanges[i].Low && code <= codespaceRanges[i].High) {
							length = j + 1;
							return code;
						}
					}
				}
			}
			length = 1;
			return 0;
		}
		/// <summary>
		/// Binary-searches the sorted segments. Inside a segment, code-Low+Cid is returned directly
		/// for address and previousAddress, used as an index into values for outputMap, or turned
		/// into -1 for containerSet. For example, an outputMap segment 20..21 with Cid 4 makes
		/// Lookup(21) return values[5]. A code outside every segment goes to UseCMap, or gives -1
		/// if there is none.
		/// </summary>
		internal int Lookup(int code) {
			int j = 0, k = mappings.Count - 1;
			while (j <= k) {
				int i = (j + k) >> 1;
				if (code < mappings[i].Low) {
					k = i - 1;
				} else if (code > mappings[i].High) {
					j = i + 1;
				} else {
					int m = code - mappings[i].Low + mappings[i].Cid;
					if (mappings[i].Kind == CommandHelper.outputMap) {
						return values[m];
					}
					if (mappings[i].Kind == CommandHelper.containerSet) {
						return -1;
					}
					return m;
				}
			}
			if (useCMap != null) {
				return useCMap.Lookup(code);
			}
			return -1;
		}
		/// <summary>
		/// Performs the same search as Lookup, but writes CIDs into results and returns how many it
		/// wrote, or 0 if nothing maps. A containerSet segment's Cid indexes a count followed by
		/// that many values; all of them are copied, so results must have room for that count.
		/// </summary>
		internal int LookupAll(int code, int[] results) {
			int i, j, k;
			int left = 0, right = mappings.Count - 1;
			while (left <= right) {
				int mid = (left + right) >> 1;
				if (code < mappings[mid].Low) {
					right = mid - 1;
				} else if (code > mappings[mid].High) {
					left = mid + 1;
				} else {
					j = code - mappings[mid].Low + mappings[mid].Cid;
					if (mappings[mid].Kind == CommandHelper.outputMap) {
						results[0] = values[j];
						return 1;
					}
					if (mappings[mid].Kind == CommandHelper.containerSet) {
						k = mappings[mid].Cid;
						for (i = 0; i < values[k]; i++) {
							results[i] = values[k + 1 + i];
						}
						return values[k];
					}
					results[0] = j;
					return 1;
				}
			}
			if(this.useCMap != null){
				return this.useCMap.LookupAll(code, results);
			}
			return 0;
		}
		/// <summary>
		/// Each piece that AddRange produces has a cid equal to its own low code, so Lookup returns
		/// any code in 0..65535 unchanged.
		/// </summary>
		internal static CMap CreateIdentity(bool horizontal, int codeLength) {
			CMap site = new CMap();
			site.Name = "Identity-" + (horizontal ? "H" : "V");
			site.IsHorizontal = horizontal;
			site.CodespaceRanges.Add(new CodeSpaceRange((ushort)codeLength, (ushort)0, 65535));
			site.AddRange((ushort)0, (ushort)65535, (ushort)0);
			site.SortAndMerge();
			return site;
		}
		/// <summary>
		/// Reads tokens from the decoded stream and keeps a flag for each open section. In a
		/// codespace section, every two codes form a range. In a cidchar section, each code and CID
		/// pair becomes an address segment. In a cidrange section, each low, high and CID triple
		/// becomes a previousAddress range. Tokens outside these sections are skipped, so Name and
		/// UseCMap stay unset and IsHorizontal stays true.
		/// </summary>
		internal static CMap Parse(PdfCosStream stream) {
			CMap site = new CMap();
			site.IsHorizontal = true;
			byte[] buf = new byte[16384];
			bool firstForm = false;
			bool firstMaster = false;
			bool firstType = false;
			PdfBlockStream memStream = stream.DecodedStream as PdfBlockStream;
			bool exitSelect = false;
			int operandCount = 0, j = 0;
			// Holds pairs of value and token byte length; a section entry fills 4 or 6 slots
			// before it is stored.
			ushort[] operands = new ushort[2 * 64];
			Tokenizer lexer = new Tokenizer(memStream);
			PdfTokenType lexerElementType = PdfTokenType.EndOfFile;
			while (!exitSelect) {
				operandCount = lexer.ReadToken(buf, out lexerElementType);
				if (operandCount < 0 || lexerElementType == PdfTokenType.EndOfFile) {
					exitSelect = true;
					break;
				}
				string cmd = Encoding.UTF8.GetString(buf, 0, operandCount).Trim();
				if (cmd == "begincodespacerange") {
					firstType = true;
					j = 0;
					continue;
				} else if (cmd == "endcodespacerange") {
					firstType = false;
					continue;
				} else if (cmd == "begincidchar") {
					firstForm = true;
					j = 0;
					continue;
				} else if (cmd == "begincidrange") {
					firstMaster = true;
					j = 0;
					continue;
				} else if (cmd == "endcidchar") {
					firstForm = false;
					continue;
				} else if (cmd == "endcidrange") {
					firstMaster = false;
					continue;
				}
				if (firstType) {
					// Only 1- or 2-byte codes get a value, and the token's byte count becomes the
					// range's code length, so a 2-byte token gives length 2.
					operands[j++] = ParseHexCode(buf, operandCount);
					operands[j++] = (ushort)operandCount;
					if (j == 4) {
						site.CodespaceRanges.Add(new CodeSpaceRange(operands[1], operands[0], operands[2]));
						j = 0;
					}
				} else if (firstForm || firstMaster) {
					// String tokens are codes read as big-endian bytes; other tokens, such as
					// CIDs, are read as decimal digits.
					if (lexerElementType == PdfTokenType.String) {
						operands[j++] = ParseHexCode(buf, operandCount);
					} else {
						operands[j++] = (ushort)ParseDecimal(buf, operandCount);
					}
					operands[j++] = (ushort)operandCount;
					if (j == 4) {
						if (firstForm) {
							site.AddMapping(operands[0], operands[0], CommandHelper.address, operands[2]);
							j = 0;
						} else if (firstMaster == false) {
							j = 0;
						}
					}
					// A cidrange entry consists of low, high and start CID, found in operands 0, 2
					// and 4.
					if (j == 6) { //firstRange
						if (firstMaster) {
							site.AddMapping(operands[0], operands[2], CommandHelper.previousAddress, operands[4]);
						}
						j = 0;
					}
				}
			}
			site.SortAndMerge();
			return site;
		}
		/// <summary>
		/// Reads one whitespace-delimited token. Leading spaces, tabs, CR and LF are skipped, the
		/// first whitespace after token bytes ends the token, and reading stops at end of stream or
		/// when the buffer is full. Returns the byte count, which is 0 at end of stream.
		/// </summary>
		private static int ReadToken(Stream stream, byte[] buffer) {
			int j = 0;
			int code = 0;
			bool exitBlock = false;
			while (j < buffer.Length) {
				code = stream.ReadByte();
				if (code == -1) break; //EOF
				if (code == 0x20 || code == 0x0A || code == 0x0D || code == 0x09) {
					if (exitBlock == false) {
						continue;
					} else {
						break;
					}
				}
				buffer[j++] = (byte)code;
				exitBlock = true;
			}
			return j;
		}
		/// <summary>
		/// Returns the big-endian value of a 1- or 2-byte code, so bytes 81 40 give 0x8140; any
		/// other length gives 0.
		/// </summary>
		private static ushort ParseHexCode(byte[] buffer, int length) {
			ushort code = 0;
			if (length == 1) {
				code = buffer[0];
			} else if (length == 2) {
				code = (ushort) ((buffer[0] << 8) + buffer[1]);
			}
			return code;
		}
		/// <summary>
		/// Reads the digits right to left with a growing place value, so "231" gives 1 + 30 + 200;
		/// every byte is treated as a digit.
		/// </summary>
		private static int ParseDecimal(byte[] buffer, int length) {
			int value = 0;
			int multiplier = 1;
			for (int j = length - 1; j >= 0; --j) {
				value += (buffer[j] - '0') * multiplier;
				multiplier *= 10;
			}
			return value;
		}
		/// <summary>
		/// Dispatches on the name's length, then on one character, before comparing the full name,
		/// so each request makes at most two string comparisons. For example, "/KSCms-UHC-H" has
		/// length 12 and 'm' at index 4. Names include the leading slash. Several names share a
		/// builder: the two Japan UCS2 names, the two 90ms-RKSJ names, GBK2K-H and GBK2K-V,
		/// GBK-EUC-H and GBKp-EUC-H, and UniJIS-UTF16-H and UniJIS-UCS2-H. A null or unknown name
		/// throws NotSupportedException.
		/// </summary>
		internal static CMap GetPredefined(string cmapName) {
			CMap site = null;
			if (cmapName != null) {
			switch (cmapName.Length) {
				case 15:
					switch (cmapName[4]) {
						case 'b':
							if (cmapName == "/Adobe-GB1-UCS2") site = LoadAdobeGb1Ucs2();
							break;
						case 'C':
							if (cmapName == "/UniCNS-UTF16-H") site = LoadUniCnsUtf16H();
							break;
						case 'J':
							if (cmapName == "/UniJIS-UTF16-H") site = LoadUniJisUcs2H();
							break;
					}
					break;
				case 18:
					switch (cmapName[7]) {
						case 'J':
							if (cmapName == "/Adobe-Japan1-UCS2" || cmapName == "/Adobe-Japan2-UCS2") site = LoadAdobeJapan1Ucs2();
							break;
						case 'K':
							if (cmapName == "/Adobe-Korea1-UCS2") site = LoadAdobeKorea1Ucs2();
							break;
					}
					break;
				case 12:
					switch (cmapName[4]) {
						case 'm':
							if (cmapName == "/KSCms-UHC-H") site = LoadKscmsUhcH();
							break;
						case 'p':
							if (cmapName == "/KSCpc-EUC-H") site = BuildKscPcEucH();
							break;
						case 's':
							if (cmapName == "/90ms-RKSJ-H" || cmapName == "/90ms-RKSJ-V") site = Load90msRksjH();
							break;
						case 'v':
							if (cmapName == "/83pv-RKSJ-H") site = Load83pvRksjH();
							break;
					}
					break;
				case 13:
					switch (cmapName[4]) {
						case 'G':
							if (cmapName == "/UniGB-UCS2-H") site = LoadUniGbUcs2H();
							else if (cmapName == "/UniGB-UCS2-V") site = LoadUniGbUcs2V();
							break;
						case 'K':
							if (cmapName == "/UniKS-UCS2-H") site = LoadUniKsUcs2H();
							break;
						case 's':
							switch (cmapName) {
								case "/90msp-RKSJ-H":
									site = Load90mspRksjH();
									break;
							}
							break;
					}
					break;
				case 14:
					switch (cmapName[4]) {
						case 'C':
							if (cmapName == "/UniCNS-UCS2-H") site = LoadUniCnsUcs2H();
							break;
						case 'G':
							if (cmapName == "/UniGB-UTF16-H") site = LoadUniGbUtf16H();
							break;
						case 'J':
							if (cmapName == "/UniJIS-UCS2-H") site = LoadUniJisUcs2H();
							break;
						case 'K':
							switch (cmapName) {
								case "/UniKS-UTF16-H":
									site = LoadUniKsUtf16H();
									break;
							}
							break;
					}
					break;
				case 10:
					switch (cmapName[1]) {
						case 'G':
							if (cmapName == "/GBK-EUC-H") site = LoadGbkEucH();
							break;
						case 'K':
							if (cmapName == "/KSC-EUC-H") site = BuildKscEucH();
							break;
					}
					break;
				case 8:
					switch (cmapName[7]) {
						case 'H':
							switch (cmapName) {
								case "/GBK2K-H":
									site = LoadGbk2kH();
									break;
							}
							break;
						case 'V':
							if (cmapName == "/GBK2K-V") site = LoadGbk2kH();
							break;
					}
					break;
				case 16:
					if (cmapName == "/Adobe-CNS1-UCS2") site = LoadAdobeCns1Ucs2();
					break;
				case 11:
					if (cmapName == "/GBKp-EUC-H") site = LoadGbkEucH();
					break;
				case 17:
					if (cmapName == "/UniJIS-UCS2-HW-H") site = BuildUniJisUcs2HwH();
					break;
			}
			}
			if (site == null) throw new NotSupportedException();
			return site;
		}
	}
}
