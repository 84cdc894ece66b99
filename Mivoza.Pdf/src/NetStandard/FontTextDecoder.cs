/*
 * Turns the raw character codes of a PDF text string into Unicode text, using an encoding chosen
 * once from the font dictionary. The constructor calls LoadEncoding, which picks a named or
 * dictionary base encoding, applies any Differences, and may replace it with a ToUnicodeEncoding
 * filled by parsing the font's ToUnicode CMap. ParseToUnicode tokenizes that CMap and rebuilds
 * each entry as hex text in a buffer, then hands it to ParseBfChar, ParseBfRange or ParseCidRange,
 * which add mappings to the encoding. DecodeGlyphs and DecodeText then split the byte string into
 * codes in the way the chosen encoding type needs.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class FontTextDecoder
    {
		Mivoza.Pdf.Core.Encodings.PdfEncoding encoding;

        internal FontTextDecoder(Mivoza.Pdf.Core.Cos.PdfCosDictionary fontDictionary, Mivoza.Pdf.Core.Encodings.PdfEncodingCollection encodings)
		{
			this.encoding = LoadEncoding(fontDictionary, encodings);
        }

        internal Mivoza.Pdf.Core.Encodings.PdfEncoding Encoding
        {
            get
            {
                return encoding;
            }
        }

        /// <summary>
        /// Returns one glyph per decoded code, with the code in Offset and the mapped text in Text;
        /// two-byte codes also get Length 2.
        /// </summary>
        internal System.Collections.Generic.List<Mivoza.Pdf.Content.PdfTextGlyph> DecodeGlyphs(byte[] codes)
        {
            System.Collections.Generic.List<Mivoza.Pdf.Content.PdfTextGlyph> v = new System.Collections.Generic.List<Mivoza.Pdf.Content.PdfTextGlyph>();
            // Simple table encodings treat every byte as one code.
            if (this.encoding is CharTableEncoding)
            {
                for (int i = 0; i < codes.Length; i++)
                {
                    Mivoza.Pdf.Content.PdfTextGlyph value = new Mivoza.Pdf.Content.PdfTextGlyph();
                    value.Offset = codes[i];
                    value.Text = new string(this.encoding.GetCharacters(codes[i]));
                    v.Add(value);
                }
            }
            else if (this.encoding is TwoByteCMapEncoding)
            {
                TwoByteCMapEncoding value = this.encoding as TwoByteCMapEncoding;
                v.AddRange(value.DecodeGlyphs(codes));
            }
            else if (this.encoding is ToUnicodeEncoding)
            {
                ToUnicodeEncoding value = this.encoding as ToUnicodeEncoding;
                for (int i = 0; i < codes.Length; i++)
                {
                    Mivoza.Pdf.Content.PdfTextGlyph value2 = new Mivoza.Pdf.Content.PdfTextGlyph();
                    // A byte is taken as a one-byte code first; if it and the next byte form a
                    // known two-byte code, the pair wins and the loop skips the second byte.
                    if (value.IsOneByteCode(codes[i]))
                    {
                        value2.Offset = codes[i];
                    }
                    if (i + 1 < codes.Length)
                    {
                        // Two-byte codes are big-endian, so bytes 0x01 0x2C give code 300.
                        int v2 = codes[i] * 256 + codes[i + 1];
                        if (value.IsTwoByteCode(v2))
                        {
                            i++;
                            value2.Offset = v2;
                            value2.Length = 2;
                        }
                    }
                    char[] v3 = this.encoding.GetCharacters(value2.Offset);
                    // Codes with no mapping still produce a glyph, only without text.
                    if (v3 != null)
                    {
                        value2.Text = new string(v3);
                    }
                    v.Add(value2);
                }
            }
            else if (this.encoding is EmptyEncoding || this.encoding is IdentityEncoding)
            {
                for (int i = 0; i < codes.Length / 2; i++)
                {
                    Mivoza.Pdf.Content.PdfTextGlyph value = new Mivoza.Pdf.Content.PdfTextGlyph();
                    value.Length = 2;
                    value.Offset = codes[2 * i] * 256 + codes[2 * i + 1];
                    value.Text = new string(this.encoding.GetCharacters(value.Offset));
                    v.Add(value);
                }
            }
            else
            {
                // Any other encoding casts each byte straight to a char, so byte 0xE9 becomes
                // U+00E9.
                for (int i = 0; i < codes.Length; i++)
                {
                    Mivoza.Pdf.Content.PdfTextGlyph value = new Mivoza.Pdf.Content.PdfTextGlyph();
                    value.Offset = codes[i];
                    value.Text = ((char)codes[i]).ToString();
                    v.Add(value);
                }
            }
            return v;
        }

        /// <summary>
        /// Same code splitting as DecodeGlyphs, but only the concatenated text is kept.
        /// </summary>
        internal string DecodeText(byte[] codes)
		{
			StringBuilder v = new StringBuilder();
			if (this.encoding is CharTableEncoding)
			{
				for (int i = 0; i < codes.Length; i++)
					v.Append(this.encoding.GetCharacters(codes[i]));
			}
            else if (this.encoding is TwoByteCMapEncoding)
            {
                TwoByteCMapEncoding value = this.encoding as TwoByteCMapEncoding;
                v.Append(value.DecodeText(codes));
            } else
            {
                // i holds the current code and carries over between iterations in the ToUnicode
                // branch.
                int i = 0;
				if (this.encoding is ToUnicodeEncoding)
				{
					ToUnicodeEncoding value = this.encoding as ToUnicodeEncoding;
					for (int k = 0; k < codes.Length; k++)
					{
						if (value.IsOneByteCode(codes[k]))
						{
							i = codes[k];
						}
						if (k + 1 < codes.Length)
						{
							int charCodeBuilder = codes[k] * 256 + codes[k + 1];
							if (value.IsTwoByteCode(charCodeBuilder))
							{
								k++;
								i = charCodeBuilder;
							}
						}
						// A null result appends nothing, so unmapped codes drop out of the text.
						char[] text = this.encoding.GetCharacters(i);
						if (text != null)
							v.Append(text);
					}
				}
				else if (this.encoding is EmptyEncoding || this.encoding is IdentityEncoding)
				{
					for (int k = 0; k < codes.Length / 2; k++)
					{
						i = codes[2 * k] * 256 + codes[2 * k + 1];
						v.Append(this.encoding.GetCharacters(i));
					}
				}
				else
				{
					for (int k = 0; k < codes.Length; k++)
						v.Append((char)codes[k]);
				}			
			}		
			return v.ToString();
		}

		/// <summary>
		/// Returns the encoding for the font and also stores it in the encoding field, which the
		/// helper methods write to as they work.
		/// </summary>
		Mivoza.Pdf.Core.Encodings.PdfEncoding LoadEncoding(Mivoza.Pdf.Core.Cos.PdfCosDictionary fontDictionary, PdfEncodingCollection encodings)
		{
			encoding = null;
			bool differencesAvailable = false;
			string encodingName = "";
			// A name entry selects a predefined encoding; a dictionary entry is handled in the
			// else branch.
			PdfCosName encodingCosName = fontDictionary[PdfNames.Encoding] as PdfCosName;
			if (encodingCosName != null)
			{
				encodingName = encodingCosName.Value;
				// The name keeps its leading slash, so it is compared with the full name value and
				// with the "/..." cases in LoadBaseEncoding.
				differencesAvailable = encodingName == PdfNames.WinAnsiEncoding.Value;

				if (differencesAvailable)
				{
					PdfCosDictionary fontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
					if (fontDescriptor != null)
					{
						PdfCosStream fontFile = fontDescriptor[PdfNames.FontFile] as PdfCosStream;
						PdfCosStream fontFile2 = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
						PdfCosStream fontFile3 = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;

						// The expression is false when FontFile or FontFile2 is present, and
						// otherwise true only when FontFile3 is missing too. So
						// differencesAvailable stays true only for a WinAnsiEncoding font whose
						// descriptor holds no embedded font file, or that has no descriptor at
						// all.
						differencesAvailable = fontFile != null ? fontFile == null : fontFile2 != null ? fontFile2 == null : fontFile3 == null;
					}
				}
				// Named encodings use the shared instances, because no Differences will be added
				// to them.
				LoadBaseEncoding(encodingCosName, false);

				// Names not built in are looked up by exact name in the given collection; the
				// first match wins.
				if (encoding == null)
				{
					if (encodings != null)
					{
						for (int i = 0; i < encodings.Count; i++)
						{
							if (encodingName == encodings[i].EncodingName)
							{
								encoding = encodings[i];
								break;
							}
						}
					}
				}
			}

			else
			{
				PdfCosDictionary encodingCosDictionary = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
				if (encodingCosDictionary != null)
				{
					// Encoding dictionaries get a fresh base encoding with the Differences
					// applied.
					LoadBaseEncoding(encodingCosDictionary);
				}
				else if (fontDictionary[PdfNames.Encoding] == null)
				{
					LoadBaseEncoding(PdfNames.WinAnsiEncoding, false);
				}
			}

			PdfCosStream toUnicode = fontDictionary[PdfNames.ToUnicode] as PdfCosStream;
			// A ToUnicode CMap replaces the base encoding unless differencesAvailable is set. The
			// base is passed only if it is a CharTableEncoding, since the "as" cast gives null
			// otherwise.
			if (!differencesAvailable && toUnicode != null)
			{
				encoding = new ToUnicodeEncoding(encoding as CharTableEncoding);
				ParseToUnicode(toUnicode);
			}

			// Identity-H fonts with no ToUnicode map switch to the Japan1 CMap encoding when the
			// first descendant font declares the Adobe-Japan1 registry and ordering.
			if (encodingName == "/Identity-H" && toUnicode == null)
			{
				PdfCosArray descendantFonts = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFonts != null)
				{
					PdfCosDictionary descendantFont = descendantFonts[0] as PdfCosDictionary;
					if (descendantFont != null)
					{
						PdfCosDictionary cidSystemInfo = descendantFont[PdfNames.CIDSystemInfo] as PdfCosDictionary;
						if (cidSystemInfo != null)
						{
							string registry = cidSystemInfo.GetKeyValueAsString(PdfNames.Registry, "");
							string ordering = cidSystemInfo.GetKeyValueAsString(PdfNames.Ordering, "");

							if (registry + "-" + ordering == "Adobe-Japan1")
							{
								encoding = Japan1CMapEncoding.Instance;
							}
						}
					}
				}
			}

			return encoding;
		}

		/// <summary>
		/// Sets the encoding field for a known encoding name and leaves it unchanged for any other
		/// name. createNew gives a private instance that Differences can change without touching
		/// the shared one.
		/// </summary>
		void LoadBaseEncoding(PdfCosName name, bool createNew)
		{
			switch (name.Value)
			{
				case "/Identity-H":
				case "/UniJIS-UCS2-HW-H":
				case "/UniCNS-UTF16-H":
				case "/UniJIS-UTF16-H":
				case "/UniGB-UTF16-H":
				case "/UniKS-UTF16-H":
				case "/UniCNS-UCS2-H":
				case "/UniJIS-UCS2-H":
				case "/UniGB-UCS2-H":
				case "/UniKS-UCS2-H":
					{
						encoding = IdentityEncoding.IdentityH;
					}
					break;

				case "/Identity-V":
				case "/UniJIS-UCS2-HW-V":
				case "/UniCNS-UTF16-V":
				case "/UniJIS-UTF16-V":
				case "/UniGB-UTF16-V":
				case "/UniKS-UTF16-V":
				case "/UniCNS-UCS2-V":
				case "/UniJIS-UCS2-V":
				case "/UniGB-UCS2-V":
				case "/UniKS-UCS2-V":
					{
						encoding = IdentityEncoding.IdentityV;
					}
					break;

				case "/90ms-RKSJ-H":
				case "/90ms-RKSJ-V":
					{
						encoding = new ShiftJisEncoding();
					}
					break;

				case "/WinAnsiEncoding":
				case "/StandardEncoding":
				case "/AdobeStandardEncoding":
					{
						// With createNew, the three Latin names share MultiCharacterEncoding
						// rather than SingleByteEncoding.
						encoding = createNew == true ? new MultiCharacterEncoding() : SingleByteEncoding.Shared;
					}
					break;

				case "/PDFDocEncoding":
					{
						encoding = createNew == true ? new PdfDocEncoding() : PdfDocEncoding.Instance;
					}
					break;

				case "/MacRomanEncoding":
					{
						encoding = createNew == true ? new MacRomanEncoding() : MacRomanEncoding.Instance;
					}
					break;
			}
		}

		/// <summary>
		/// Applies an encoding dictionary: BaseEncoding, which defaults to WinAnsiEncoding,
		/// followed by the Differences array.
		/// </summary>
		void LoadBaseEncoding(PdfCosDictionary encodingDictionary)
		{
			PdfCosName baseEncoding = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
			if (baseEncoding == null)
			{
				baseEncoding = PdfNames.WinAnsiEncoding;
			}

			LoadBaseEncoding(baseEncoding, true);

			PdfCosArray differences = encodingDictionary[PdfNames.Differences] as PdfCosArray;
			if (differences != null)
			{
				// Differences mixes numbers and names: a number sets the next code, and each name
				// maps that code and then moves it on by one. For example, [32 /space /exclam]
				// maps 32 to a space and 33 to "!".
				int difPosition = 0;

				for (int i = 0; i < differences.Length; i++)
				{
					PdfCosName symbolCosName = differences[i] as PdfCosName;
					if (symbolCosName != null)
					{
						// Drops the leading slash from the glyph name.
						string symbolName = symbolCosName.Value.Substring(1);

						// A ".sc" suffix is removed before lookup, so "a.sc" resolves like "a".
						if (symbolName.EndsWith(".sc"))
						{
							symbolName = symbolName.Remove(symbolName.Length - 3);
						}

						char charValue;
						if (PdfAdobeGlyphList.GlyphTable.TryGetValue(symbolName, out charValue))
						{
							encoding.AddMapping(difPosition, charValue.ToString());
						}
						else
						{
							// "uniXXXX" names are read as exactly four hex digits, so "uni0041"
							// maps to "A".
							if (symbolName.StartsWith("uni"))
							{
								symbolName = symbolName.Substring(3);
								if (symbolName.Length == 4) //only unicodeId must be not affected because of /uniXXYY1, /uniXXYY2 mappings
								{
									int charCode;
									if (Int32.TryParse(symbolName, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out charCode))
									{
										encoding.AddMapping(difPosition, ((char)charCode).ToString());
									}
								}
							}
							else if (symbolName.StartsWith("u"))
							{
								symbolName = symbolName.Substring(1);
								if (symbolName.Length > 0)
								{
									int charCode;
									if (Int32.TryParse(symbolName, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out charCode))
									{
										if (charCode <= 65535)
										{
											if (charCode < 0xD800 || charCode > 0xDFFF)
											{
												encoding.AddMapping(difPosition, ((char)charCode).ToString());
											}
										}
										else if (charCode <= 0x10FFFF)
										{
											encoding.AddMapping(difPosition, Char.ConvertFromUtf32(charCode));
										}
									}
								}
							}
						}

						// The position advances even when the name could not be resolved, so later
						// names keep their intended codes.
						difPosition++;
					}
					else
					{
						PdfCosNumber difCosNumber = differences[i] as PdfCosNumber;
						if (difCosNumber != null)
						{
							// A number resets the position for the names that follow it.
							difPosition = (int)difCosNumber.Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks the ToUnicode CMap token by token, tracking which bfchar, bfrange or cidrange
		/// section is open. The tokens of one entry build up in bytes, with x as the fill length,
		/// and numCount counts the string tokens seen for the current entry.
		/// </summary>
		void ParseToUnicode(PdfCosStream toUnicodeStream)
		{
			byte[] contents = new byte[16384];
			byte[] bytes = new byte[16384];
			int x = 0;
			// Used to write each string byte back as two uppercase hex digits; byte 0x4F becomes
			// "4F".
			byte[] hexDigit = { (byte)'0', (byte)'1', (byte)'2', (byte)'3', (byte)'4', (byte)'5', (byte)'6', (byte)'7', (byte)'8', (byte)'9', (byte)'A', (byte)'B', (byte)'C', (byte)'D', (byte)'E', (byte)'F' };

			bool beginbfrangeDetected = false;
			bool begincidrangeDetected = false;
			bool beginbfcharDetected = false;

			PdfBlockStream stream = toUnicodeStream.DecodedStream as Mivoza.Pdf.Core.PdfBlockStream;

			bool endOfStream = false;
			int readedBytes = 0;
			int numCount = 0;

			PdfCosParser actions = new PdfCosParser(stream);
			while (!endOfStream)
			{
				PdfTokenType tokenType;
				readedBytes = actions.Parser.ReadToken(contents, out tokenType);
				// A negative token length stops parsing, keeping any mappings already added.
				if (readedBytes < 0)
				{
					return;
				}
				switch (tokenType)
				{
					case PdfTokenType.EndStream:
					case PdfTokenType.EndOfFile:
						{
							endOfStream = true;
							continue;
						}

                    case PdfTokenType.Integer:
                        {
                            // Integers matter only inside cidrange, where `<lo> <hi> cid` ends
                            // with the CID number. Its digits are added after the two hex codes,
                            // and the entry is parsed at once.
                            if (!begincidrangeDetected)
                            {
                                continue;
                            }
                            bytes = EnsureCapacity(bytes, x + readedBytes);
                            for (int i = 0; i < readedBytes; i++)
                            {
                                bytes[x++] = contents[i];
                            }
                            ParseCidRange(bytes, x);
                            numCount = 0;
                            x = 0;
                            continue;							
                        }

                    case PdfTokenType.String:
						{
							// Each string is stored as "<HEX>", taking two chars per byte plus the
							// brackets, which is what the Parse methods scan.
							bytes = EnsureCapacity(bytes, x + 2 * readedBytes + 2);
							bytes[x++] = (byte)'<';
							for (int i = 0; i < readedBytes; i++)
							{
								bytes[x++] = hexDigit[contents[i] / 16];
								bytes[x++] = hexDigit[contents[i] % 16];
							}
							bytes[x++] = (byte)'>';

							numCount++;
							// A bfchar entry is complete after two strings. Outside any section,
							// pairs such as codespacerange bounds are dropped.
							if (numCount == 2)
							{
								if (beginbfcharDetected)
								{
									ParseBfChar(bytes, x);
									numCount = 0;
									x = 0;
								} 
								else if (!beginbfrangeDetected && !begincidrangeDetected)
								{
									numCount = 0;
									x = 0;
								}
							}
							// Three strings complete a bfrange or cidrange entry.
							if (numCount == 3)
							{
								if (beginbfrangeDetected)
								{
									ParseBfRange(bytes, x);
								}
								else if (begincidrangeDetected)
								{
									ParseCidRange(bytes, x);
								}
								numCount = 0;
								x = 0;
							}

						}
						break;

					// Reads the whole array in the form `<lo> <hi> [<d1> <d2> ...]`. The bracket
					// tokens are copied raw so ParseBfRange can see where the destination list
					// starts and ends.
					case PdfTokenType.ArrayStart:
						{
							while (tokenType != PdfTokenType.ArrayEnd
								&& tokenType != PdfTokenType.EndStream
								&& tokenType != PdfTokenType.EndOfFile)
							{
								if (tokenType == PdfTokenType.ArrayStart)
								{
									bytes = EnsureCapacity(bytes, x + readedBytes);
									Array.Copy(contents, 0, bytes, x, readedBytes);
									x += readedBytes;
								}
								else if (tokenType == PdfTokenType.String)
								{
									bytes = EnsureCapacity(bytes, x + 2 * readedBytes + 2);
									bytes[x++] = (byte)'<';
									for (int i = 0; i < readedBytes; i++)
									{
										bytes[x++] = hexDigit[contents[i] / 16];
										bytes[x++] = hexDigit[contents[i] % 16];
									}
									bytes[x++] = (byte)'>';
								}
								readedBytes = actions.Parser.ReadToken(contents, out tokenType);
							}

							if (tokenType == PdfTokenType.ArrayEnd)
							{
								bytes = EnsureCapacity(bytes, x + readedBytes);
								Array.Copy(contents, 0, bytes, x, readedBytes);
								x += readedBytes;

								if (beginbfrangeDetected)
								{
									ParseBfRange(bytes, x);
								}
								numCount = 0;
								x = 0;
							}
							else
							{
								endOfStream = true;
							}
						}
						break;

					case PdfTokenType.Keyword:
						{
							// Begin keywords open a section and clear the partial entry, while end
							// keywords only close it. Sections are tracked by separate flags.
							string op = SingleByteEncoding.Shared.Decode(contents, 0, readedBytes);
							if (op == "beginbfchar")
							{
								beginbfcharDetected = true;
								numCount = 0;
								x = 0;
							}
							if (op == "beginbfrange")
							{
								beginbfrangeDetected = true;
								numCount = 0;
								x = 0;
							}
							if (op == "begincidrange")
							{
								begincidrangeDetected = true;
								numCount = 0;
								x = 0;
							}
							if (op == "endbfchar")
							{
								beginbfcharDetected = false;
							}
							if (op == "endbfrange")
							{
								beginbfrangeDetected = false;
							}
							if (op == "endcidrange")
							{
								begincidrangeDetected = false;
							}
						}
						break;
				}
			}

		}

		/// <summary>
		/// Returns the same buffer if it is large enough, otherwise a copy at least twice as long.
		/// For example, length 16384 with 16400 needed gives 32768.
		/// </summary>
		private static byte[] EnsureCapacity(byte[] buffer, int required)
		{
			if (required > buffer.Length)
			{
				Array.Resize(ref buffer, Math.Max(required, buffer.Length * 2));
			}
			return buffer;
		}

		/// <summary>
		/// Parses one bfrange entry from its hex text. The first two hex tokens are the source
		/// range bounds, and size records the byte width of the low bound, found as hex digits / 2.
		/// Later hex digits are grouped four at a time into UTF-16 units of the destination.
		/// </summary>
		void ParseBfRange(byte[] data, int length)
		{
			int[] startPoint = new int[2];
			int[] size = new int[2];
			int numCount = 0;

			List<List<char>> chars = new List<List<char>>();
			List<char> rr = new List<char>();

			int x = 0;
			int z = 0;
			bool hexCharDetected = false;
			bool charCodeCharDetected = false;

			for (int i = 0; i < length; i++)
			{
				if (data[i] == '<')
				{
					hexCharDetected = true;
				}
				else if (data[i] == '>')
				{
					hexCharDetected = false;
					if (charCodeCharDetected)
					{
						// Leftover digits fewer than four are flushed as one unit when the token
						// closes.
						if (z > 0)
						{
							rr.Add((char)x);
							x = 0;
							z = 0;
						}

						chars.Add(rr);
						rr = new List<char>();
					}
					else
					{
						size[numCount] = z / 2;
						startPoint[numCount++] = x;

						if (numCount >= 2)
						{
							charCodeCharDetected = true;
						}
					}

					x = 0;
					z = 0;
				}
				else if (data[i] == '[')
				{
					charCodeCharDetected = true;
				}
				else if (data[i] == ']')
				{
					charCodeCharDetected = false;
				}
				else if (hexCharDetected)
				{
					x = (x << 4) + PdfLexer.HexDigitValue(data[i]);
					z++;

					if (z == 4 && charCodeCharDetected)
					{
						rr.Add((char)x);
						x = 0;
						z = 0;
					}
				}
			}

			// With a single destination, each code in the range gets it and the last unit then
			// steps up by one. So <0020> <0022> <0041> maps 0x20, 0x21 and 0x22 to "A", "B" and
			// "C".
			if (chars.Count == 1)
			{
				List<char> v = chars[0];
				if (v.Count > 0)
				{
					int lastCharCode = v[v.Count - 1];
					// The range is clamped to 0..0xFFFF.
					for (int i = Math.Max(startPoint[0], 0); i <= Math.Min(startPoint[1], 0xFFFF); i++)
					{
						string wo = new string(v.ToArray());
						encoding.AddMapping(i, wo);
						(encoding as ToUnicodeEncoding).SetCodeSize(i, size[0]);
						lastCharCode++;
						v[v.Count - 1] = (char)lastCharCode;
					}
				}
			}
			else
			{
				// With several destinations, code lo + n takes the nth one. The loop stops at the
				// end of the range or of the list, whichever comes first.
				for (int i = Math.Max(startPoint[0], 0); i <= Math.Min(startPoint[1], 0xFFFF) && (long)i - startPoint[0] < chars.Count; i++)
				{
					string wo = new string(chars[i - startPoint[0]].ToArray());
					encoding.AddMapping(i, wo);
					(encoding as ToUnicodeEncoding).SetCodeSize(i, size[0]);
				}
			}
		}

		/// <summary>
		/// Parses one cidrange entry. Hex tokens give the code bounds, and any other character is
		/// taken as a decimal digit of the trailing CID, which collects in x after the last '&gt;'
		/// has reset it.
		/// </summary>
		void ParseCidRange(byte[] data, int length)
		{
			int[] startPoint = new int[2];
			int[] size = new int[2];
			int numCount = 0;

			List<List<char>> chars = new List<List<char>>();
			List<char> qq = new List<char>();

			int x = 0;
			int z = 0;
			bool hexCharDetected = false;
			bool charCodeCharDetected = false;

			for (int i = 0; i < length; i++)
			{
				if (data[i] == '<')
				{
					hexCharDetected = true;
				}
				else if (data[i] == '>')
				{
					hexCharDetected = false;
					if (charCodeCharDetected)
					{
						if (z > 0)
						{
							qq.Add((char)x);
							x = 0;
							z = 0;
						}

						chars.Add(qq);
						qq = new List<char>();
					}
					else
					{
						size[numCount] = z / 2;
						startPoint[numCount++] = x;

						if (numCount >= 2)
						{
							charCodeCharDetected = true;
						}
					}

					x = 0;
					z = 0;
				}
				else if (hexCharDetected)
				{
					x = (x << 4) + PdfLexer.HexDigitValue(data[i]);
					z++;

					if (z == 4 && charCodeCharDetected)
					{
						qq.Add((char)x);
						x = 0;
						z = 0;
					}
				}
				else
				{
					x = (x * 10) + (data[i] - '0');
				}
			}

			// Codes map to consecutive values from the CID: <0100> <0102> 500 maps 0x100 to
			// (char)500 and 0x102 to (char)502.
			for (int i = Math.Max(startPoint[0], 0); i <= Math.Min(startPoint[1], 0xFFFF); i++)
			{
				char charCode = (char)(x + i - startPoint[0]);
				string str = charCode.ToString();
				encoding.AddMapping(i, str);
				(encoding as ToUnicodeEncoding).SetCodeSize(i, size[0]);
			}
		}

		/// <summary>
		/// Parses one bfchar entry `&lt;code&gt; &lt;dst&gt;`. The first hex token is the source
		/// code with its byte width, and every four digits of the second become one UTF-16 unit.
		/// </summary>
		void ParseBfChar(byte[] data, int length)
		{
			int[] startPoint = new int[1];
			int[] size = new int[1];
			int numCount = 0;

			List<List<char>> chars = new List<List<char>>();
			List<char> qw = new List<char>();

			int x = 0;
			int z = 0;
			bool hexCharDetected = false;
			bool charCodeCharDetected = false;

			for (int i = 0; i < length; i++)
			{
				if (data[i] == '<')
				{
					hexCharDetected = true;
				}
				else if (data[i] == '>')
				{
					hexCharDetected = false;
					if (charCodeCharDetected)
					{
						chars.Add(qw);
						qw = new List<char>();
					}
					else
					{
						size[numCount] = z / 2;
						startPoint[numCount++] = x;

						if (numCount >= 1)
						{
							charCodeCharDetected = true;
						}
					}

					x = 0;
					z = 0;
				}
				else if (hexCharDetected)
				{
					x = (x << 4) + PdfLexer.HexDigitValue(data[i]);
					z++;

					if (z == 4 && charCodeCharDetected)
					{
						qw.Add((char)x);
						x = 0;
						z = 0;
					}
				}
			}

			// A mapping is added only when exactly one destination token was read.
			if (chars.Count == 1)
			{
				string wo = new string(chars[0].ToArray());
				encoding.AddMapping(startPoint[0], wo);
				(encoding as ToUnicodeEncoding).SetCodeSize(startPoint[0], size[0]);
			}
		}
	} 
}
