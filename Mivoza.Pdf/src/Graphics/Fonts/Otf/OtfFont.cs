/*
 * Wraps a parsed OpenType/TrueType font for PDF output. It maps code points to glyph indices
 * through the cmap subtables, with optional GSUB substitutions, and reads widths, kerning pairs
 * and glyph outlines. Text passed to AddUsedGlyphs fills m_usedGlyphs, a glyph-to-code-point map.
 * That one map feeds both the subsetter in CreateSubsetFontStream and the ToUnicode CMap in
 * CreateToUnicodeStream, so glyphs added after those calls are not in their output.
 * CreateFontDictionary builds either a simple TrueType font or a Type0/CIDFontType2 font. Both use
 * the head, OS/2 and post tables, and the TrueType branch also uses the widths array that
 * LoadWidths fills.
 */
namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.IO;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.NetStandard;
	using Mivoza.Pdf.Services;

	#endregion

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class OtfFont
	{
		/// <summary>
		/// Glyph 0 is entered in the used-glyph map with the value {0} before any text arrives, and
		/// subsetting starts enabled.
		/// </summary>
		internal OtfFont()
		{
			this.m_Tables = new Dictionary<int, OtfTable>();
			this.m_readBuffer = new byte[32];
			this.m_subsetBuildFlag = true;
			this.m_usedGlyphs = new Dictionary<int, int[]>();
			this.m_usedGlyphs[0] = new int[1];
		}

		/// <summary>
		/// False until CreateFontDictionary runs; after that it holds the embedded argument of the
		/// latest call.
		/// </summary>
		internal bool Embedded
		{
			get
			{
				return this.m_changed;
			}
		}

		internal PdfTrueTypeFontFeatures Features
		{
			get { return this.m_Features; }
			set { this.m_Features = value; }
		}

		internal Dictionary<int, OtfTable> Tables
		{
			get { return this.m_Tables; }
			set { this.m_Tables = value; }
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfMaxpTable MaxpTable
		{
			get
			{
				return this.m_maxpTable;
			}

			internal set
			{
				this.m_maxpTable = value;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfHmtxTable HmtxTable
		{
			get
			{
				return this.m_hmtxTable;
			}

			internal set
			{
				this.m_hmtxTable = value;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfCmapTable CmapTable
		{
			get
			{
				return this.m_cmapTable;
			}

			internal set
			{
				this.m_cmapTable = value;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfHeadTable HeadTable
		{
			get
			{
				return this.m_headTable;
			}

			internal set
			{
				this.m_headTable = value;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfHheaTable HheaTable
		{
			get
			{
				return this.m_hheaTable;
			}

			internal set
			{
				this.m_hheaTable = value;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfOS2Table Os2Table
		{
			get
			{
				return this.m_os2Table;
			}

			internal set
			{
				this.m_os2Table = value;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfPostTable PostTable
		{
			get
			{
				return this.m_postTable;
			}

			internal set
			{
				this.m_postTable = value;
			}
		}

		internal OtfGdefTable MemoryService
		{
			set
			{
				this.m_memoryService = value;
			}
		}

		internal GsubTable SubstitutionToken
		{
			get { return this.m_SubstitutionToken; }
			set { this.m_SubstitutionToken = value; }
		}

		internal OtfGsubTable FeatureRecordsToken
		{
			get { return this.m_FeatureRecordsToken; }
			set { this.m_FeatureRecordsToken = value; }
		}

		internal OtfKernTable LookupTableToken
		{
			get { return this.m_LookupTableToken; }
			set { this.m_LookupTableToken = value; }
		}

		/// <summary>
		/// Falls back to "Unknown" when no name table was loaded or it is not an OtfNameTable.
		/// </summary>
		internal string FontName
		{
			get
			{
				OtfNameTable nameTable = (this.GetFontTable((int) OtfTableTags.name) as OtfNameTable);

				if (nameTable != null)
				{
					return nameTable.FamilyName;
				}
				else
				{
					return "Unknown";
				}
			}
		}

		internal bool SubsetBuildFlag
		{
			get
			{
				return this.m_subsetBuildFlag;
			}
			set
			{
				this.m_subsetBuildFlag = value;
			}
		}

		/// <summary>
		/// Returns null when no table with this tag was stored, so callers test the cast result
		/// before use.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public OtfTable GetFontTable(int tableTag)
		{
			OtfTable table = null;
			this.m_Tables.TryGetValue(tableTag, out table);

			return table;
		}

		/// <summary>
		/// Packs the pair into one key with the left glyph in the high 16 bits. For example, left 3
		/// and right 5 give 0x00030005. Subtables are searched in order and the first one holding
		/// the key supplies the value. The result is 0 when there is no kern table or no subtable
		/// has the pair.
		/// </summary>
		internal short GetKerning(int leftGlyph, int rightGlyph)
		{
			short returnValue = 0;

			// Both indices are assumed to fit in 16 bits; a larger right glyph would spill into
			// the left glyph's bits.
			uint value = (uint)((leftGlyph << 16) + (rightGlyph));

			OtfKernTable kernTable = this.GetFontTable((int) OtfTableTags.kern) as OtfKernTable;

			for (int i = 0; kernTable != null && i < kernTable.Subtables.Length; i++)
			{
				if (kernTable.Subtables[i].KerningPairs.TryGetValue(value, out returnValue))
				{
					return returnValue;
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns 750 for -1 (no glyph) or an empty width array. An index past the end reuses the
		/// last entry: with 10 widths, index 12 returns entry 9.
		/// </summary>
		internal int GetGlyphWidth(int glyphIndex)
		{
			if (glyphIndex == -1)
			{
				return 750;
			}

			if (glyphIndex >= this.m_hmtxTable.ScaledAdvanceWidths.Length)
			{
				if (this.m_hmtxTable.ScaledAdvanceWidths.Length > 0)
				{
					return this.m_hmtxTable.ScaledAdvanceWidths[this.m_hmtxTable.ScaledAdvanceWidths.Length - 1];
				}
				else
				{
					return 750;
				}
			}

			return this.m_hmtxTable.ScaledAdvanceWidths[glyphIndex];
		}

		/// <summary>
		/// Same lookup shape as GetGlyphWidth, on the second hmtx array, with 1536 for -1 or an empty
		/// array.
		/// </summary>
		internal ushort GetGlyphAdvanceWidth(int glyphIndex)
		{
			if (glyphIndex == -1)
			{
				return 1536;
			}

			if (glyphIndex >= this.m_hmtxTable.AdvanceWidths.Length)
			{
				if (this.m_hmtxTable.AdvanceWidths.Length > 0)
				{
					return this.m_hmtxTable.AdvanceWidths[this.m_hmtxTable.AdvanceWidths.Length - 1];
				}
				else
				{
					return 1536;
				}
			}

			return this.m_hmtxTable.AdvanceWidths[glyphIndex];
		}

		/// <summary>
		/// A single UTF-16 unit is passed on as is, so a surrogate half is looked up on its own
		/// rather than combined with its partner.
		/// </summary>
		internal int GetGlyphIndex(char character, PdfTrueTypeFontFeatures features)
		{
			return this.GetGlyphIndexForCodePoint(character, features);
		}

		/// <summary>
		/// Maps one code point to a glyph index, or -1 if no subtable holds it. Subtables are tried
		/// in a fixed order: (3,1), (3,0), (1,0), (0,3), (3,10), then whatever FindOtherEncodingRecord picks from
		/// that same list. The first one that contains the code point wins.
		/// </summary>
		internal int GetGlyphIndexForCodePoint(int codePoint, PdfTrueTypeFontFeatures features)
		{
			int sourceChar = -1;

			if (this.m_cmapTable == null)
			{
				return sourceChar;
			}

			// The (3,1) subtable is the only one with a second try: codes below 256 that it lacks
			// are retried as the first char that SingleByteEncoding gives for that code.
			OtfEncodingRecordTable cmapTable = this.m_cmapTable.FindEncodingRecord(3, 1);

			if (cmapTable != null)
			{
				if (cmapTable.EncodingMap.ContainsKey(codePoint))
				{
					sourceChar = cmapTable.EncodingMap[codePoint];
				}
				else if (codePoint < 256)
				{
					char[] chars = SingleByteEncoding.Shared.GetCharacters(codePoint);

					if (cmapTable.EncodingMap.ContainsKey(chars[0]))
					{
						sourceChar = cmapTable.EncodingMap[chars[0]];
					}
				}
			}

			// Each later subtable is consulted only while no glyph has been found, so an earlier
			// subtable that maps the code point shadows the later ones.
			if (sourceChar == -1)
			{
				OtfEncodingRecordTable cmapTable2 = this.m_cmapTable.FindEncodingRecord(3, 0);

				if (cmapTable2 != null)
				{
					if (cmapTable2.EncodingMap.ContainsKey(codePoint))
					{
						sourceChar = cmapTable2.EncodingMap[codePoint];
					}
				}
			}

			if (sourceChar == -1)
			{
				OtfEncodingRecordTable cmapTable2 = this.m_cmapTable.FindEncodingRecord(1, 0);

				if (cmapTable2 != null)
				{
					if (cmapTable2.EncodingMap.ContainsKey(codePoint))
					{
						sourceChar = cmapTable2.EncodingMap[codePoint];
					}
				}
			}

			if (sourceChar == -1)
			{
				OtfEncodingRecordTable cmapTable2 = this.m_cmapTable.FindEncodingRecord(0, 3);

				if (cmapTable2 != null)
				{
					if (cmapTable2.EncodingMap.ContainsKey(codePoint))
					{
						sourceChar = cmapTable2.EncodingMap[codePoint];
					}
				}
			}

			if (sourceChar == -1)
			{
				OtfEncodingRecordTable cmapTable2 = this.m_cmapTable.FindEncodingRecord(3, 10);

				if (cmapTable2 != null)
				{
					if (cmapTable2.EncodingMap.ContainsKey(codePoint))
					{
						sourceChar = cmapTable2.EncodingMap[codePoint];
					}
				}
			}

			if (sourceChar == -1)
			{
				OtfEncodingRecordTable cmapTable2 = this.m_cmapTable.FindOtherEncodingRecord(new ushort[] { 3, 1, 3, 0, 1, 0, 0, 3, 3, 10 });

				if (cmapTable2 != null)
				{
					if (cmapTable2.EncodingMap.ContainsKey(codePoint))
					{
						sourceChar = cmapTable2.EncodingMap[codePoint];
					}
				}
			}

			// At most one substitution runs, in this priority: vertical glyphs, then small caps
			// for uppercase, small caps for lowercase, old-style figures. Nothing is substituted
			// for an unmapped code point or when no GSUB data was set.
			if (sourceChar != -1)
			{
				if (features.EnableVerticalGlyphs)
				{
					if (this.m_SubstitutionToken != null)
					{
						sourceChar = m_SubstitutionToken.ApplyVerticalGlyphs(sourceChar);
					}
				}
				else if (features.EnableSmallCapsForUppercase)
				{
					if (this.m_SubstitutionToken != null)
					{
						sourceChar = this.m_SubstitutionToken.ApplySmallCapsForUppercase(sourceChar);
					}
				}
				else if (features.EnableSmallCapsForLowercase)
				{
					if (this.m_SubstitutionToken != null)
					{
						sourceChar = this.m_SubstitutionToken.ApplySmallCapsForLowercase(sourceChar);
					}
				}
				else if (features.EnableOldStyleFigures)
				{
					if (this.m_SubstitutionToken != null)
					{
						sourceChar = this.m_SubstitutionToken.ApplyOldStyleFigures(sourceChar);
					}
				}
			}

			return sourceChar;
		}

		/// <summary>
		/// Maps each code point independently and keeps -1 for those without a glyph. Standard
		/// ligatures then run over the whole sequence, so they can merge neighbouring glyphs.
		/// </summary>
		internal int[] GetGlyphIndices(int[] codePoints, PdfTrueTypeFontFeatures features)
		{
			int[] returnValue = new int[codePoints.Length];

			for (int i = 0; i < codePoints.Length; i++)
			{
				returnValue[i] = this.GetGlyphIndexForCodePoint(codePoints[i], features);
			}

			if (features.EnableStandardLigatures)
			{
				if (this.m_SubstitutionToken != null)
				{
					ushort[] indices = new ushort[returnValue.Length];

					// In this unchecked cast a -1 entry becomes 65535 in the array handed to the
					// ligature step.
					for (int i = 0; i < returnValue.Length; i++)
					{
						indices[i] = (ushort) returnValue[i];
					}

					indices = this.m_SubstitutionToken.ApplyStandardLigatures(indices);

					// The array is replaced only when the length changed; a same-length result
					// from ApplyStandardLigatures is dropped and the pre-ligature glyphs are returned.
					if (indices.Length != returnValue.Length)
					{
						returnValue = new int[indices.Length];

						for (int i = 0; i < returnValue.Length; i++)
						{
							returnValue[i] = indices[i];
						}
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Records each glyph index with a fixed single-entry value, overwriting any earlier entry
		/// for that glyph; a character without a glyph (-1) is skipped.
		/// </summary>
		internal void AddUsedGlyphs(int[] glyphIndices)
		{
			for (int i = 0; i < glyphIndices.Length; i++)
			{
				if (glyphIndices[i] >= 0)
					m_usedGlyphs[glyphIndices[i]] = new int[1] { 0x002A };
			}
		}

		/// <summary>
		/// Records, per glyph used by the text, the code point it came from. Codes 0x80–0x9F are
		/// stored as the first char GetCharacters gives for them. All other codes are stored
		/// unchanged. When several codes reach the same glyph, the last one wins. Unmapped codes
		/// are skipped.
		/// </summary>
		internal void AddUsedGlyphs(string text, PdfTrueTypeFontFeatures features)
		{
			// The lookup uses the same features as drawing, so the glyph recorded is the
			// substituted one. Its value is the code point the ToUnicode CMap will report for it.
			int[] chars = ToCodePoints(text);

			for (int i = 0; i < chars.Length; i++)
			{
				int sourceChar = this.GetGlyphIndexForCodePoint(chars[i], features);

				if (sourceChar >= 0)
				{
					int[] value = null;

					// For example, 0x85 is stored as whatever first char SingleByteEncoding
					// returns for 0x85, not as 0x85 itself.
					if (chars[i] >= 0x80 && chars[i] < 0xA0)
					{
						value = new int[1] { SingleByteEncoding.Shared.GetCharacters(chars[i])[0] };
					}
					else
					{
						value = new int[1] { chars[i] };
					}

					this.m_usedGlyphs[sourceChar] = value;
				}
			}
		}

		/// <summary>
		/// UTF-32 gives four bytes per code point, so a surrogate pair becomes one int. BlockCopy
		/// reads those bytes as ints in the machine's byte order, while Encoding.UTF32 writes them
		/// little-endian.
		/// </summary>
		internal int[] ToCodePoints(string text)
		{
			byte[] data = System.Text.Encoding.UTF32.GetBytes(text);

			int[] result = new int[data.Length / 4];

			System.Buffer.BlockCopy(data, 0, result, 0, data.Length);

			return result;
		}

		/// <summary>
		/// Keyed by glyph index; each value holds the code point or points recorded for that glyph.
		/// The subsetter and the ToUnicode CMap both read it.
		/// </summary>
		Dictionary<int, int[]> m_usedGlyphs;

		/// <summary>
		/// Hands the used-glyph map to TrueTypeSubsetter and returns its font program. When the
		/// subsetter produces a CID set, that set is written to the caller's output stream.
		/// </summary>
		internal PdfBlockStream CreateSubsetFontStream(PdfBlockStream output)
		{
			TrueTypeSubsetter builder = new TrueTypeSubsetter(this, this.m_usedGlyphs );
			builder.Subset = this.m_subsetBuildFlag;

			PdfBlockStream blockStream = builder.WriteFontProgram();

			if (builder.CidSet != null)
			{
				builder.CidSet.WriteTo(output);
			}

			// Subset is read back after writing because the subsetter may change it, and the
			// stored flag then governs the next call.
			this.m_subsetBuildFlag = builder.Subset;

			return blockStream;
		}

		/// <summary>
		/// Returns null if the loca or glyf table is missing, if the index is out of range, or if
		/// the glyph's data is 10 bytes or shorter. Any exception while reading is swallowed, which
		/// can leave a path with only part of the outline.
		/// </summary>
		internal PdfPath GetGlyphPath(int glyphIndex)
		{
			PdfPath path = null;

			OtfGlyfTable glyfTable = (this.GetFontTable((int) OtfTableTags.glyf) as OtfGlyfTable);
			OtfLocaTable locaTable = (this.GetFontTable((int) OtfTableTags.loca) as OtfLocaTable);

			if (locaTable != null)
			{
				if (glyfTable != null)
				{
					uint[] glyphOffsets = locaTable.Offsets;

					try
					{
						// The index must be below Length - 1 because a glyph's byte length is the
						// next offset minus its own.
						if (glyphIndex >= 0 && glyphOffsets != null && glyphIndex < glyphOffsets.Length - 1)
						{
							uint offset = glyphOffsets[glyphIndex];

							// Ten bytes hold only numberOfContours and the four bounding-box
							// shorts, so a glyph must be longer than that to contain outline data.
							if ((glyphOffsets[glyphIndex + 1] - offset) > 10)
							{
								path = new PdfPath();

								MemoryStream ms = new MemoryStream(glyfTable.TableData);

								ms.Seek(glyphOffsets[glyphIndex], SeekOrigin.Begin);

								short numberOfContours = PdfNumberReader.ReadShort(ms, this.m_readBuffer);

								if (numberOfContours > 0)
								{
									this.ReadSimpleGlyph(ms, glyphOffsets, glyphIndex, path, null);
								}
								else
								{
									// Zero or negative contour counts go here. The stream now sits
									// just after numberOfContours, which ReadCompositeGlyph relies
									// on when it skips the bounding box.
									this.ReadCompositeGlyph(ms, glyphOffsets, path);
								}
							}
						}
					}
					catch
					{
					}
				}
			}

			return path;
		}

		/// <summary>
		/// Reads one simple glyph at its loca offset and appends its outline to path, optionally
		/// transformed by a composite component's matrix. Glyphs with zero contours, a negative
		/// count or more than 128 contours add nothing, so a component that is itself composite
		/// contributes no outline.
		/// </summary>
		private void ReadSimpleGlyph(Stream stream, uint[] glyphOffsets, int glyphIndex, PdfPath path, PdfMatrix transform)
		{
			if (glyphIndex < 0 || glyphIndex >= glyphOffsets.Length)
			{
				return;
			}

			stream.Seek(glyphOffsets[glyphIndex], SeekOrigin.Begin);

			short numberOfContours = PdfNumberReader.ReadShort(stream, this.m_readBuffer);

			if (numberOfContours <= 0 || numberOfContours > 128)
			{
				return;
			}
			else
			{
				// Skips the four bounding-box values.
				PdfNumberReader.ReadShort(stream, this.m_readBuffer);
				PdfNumberReader.ReadShort(stream, this.m_readBuffer);
				PdfNumberReader.ReadShort(stream, this.m_readBuffer);
				PdfNumberReader.ReadShort(stream, this.m_readBuffer);

				PdfPoint[] dummyPoints = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };

				int i;

				ushort[] endOfContourLenghts = new ushort[(int) numberOfContours];

				for (i = 0; i < numberOfContours; i++)
				{
					endOfContourLenghts[i] = PdfNumberReader.ReadUShort(stream, this.m_readBuffer);
				}

				int instructionsLength = PdfNumberReader.ReadUShort(stream, this.m_readBuffer);

				// Hinting instructions are not used for outlines, so their bytes are stepped over.
				stream.Seek(instructionsLength, SeekOrigin.Current);

				// The last contour's end index is the highest point index, so for example an end
				// of 41 gives 42 points.
				int pointCount = endOfContourLenghts[endOfContourLenghts.Length - 1] + 1;

				// Four extra slots are kept for the zero-initialised points appended after
				// decoding.
				PdfPoint[] points = new PdfPoint[pointCount + 4];
				byte[] flags = new byte[pointCount + 4];

				for (i = 0; i < pointCount; i++)
				{
					byte flag = (byte) PdfNumberReader.ReadByte(stream);

					flags[i] = flag;
					points[i] = new PdfPoint();

					// A repeat flag is followed by a count byte, and the same flag is copied to
					// that many following points. The index advances inside this loop, and copies
					// beyond pointCount are dropped.
					if ((flags[i] & (byte) OtfSimpleGlyfyTableFlags.REPEAT) == (byte) OtfSimpleGlyfyTableFlags.REPEAT)
					{
						for (byte repeatCount = (byte) PdfNumberReader.ReadByte(stream); repeatCount > 0; repeatCount--)
						{
							i++;

							if (i < pointCount)
							{
								flags[i] = flag;
								points[i] = new PdfPoint();
							}
						}
					}
				}

				short x = 0;
				int xValue = 0;


				for (i = 0; i < pointCount; i++)
				{
					x = 0;

					// A short x delta is one unsigned byte whose sign comes from the SAME_X bit:
					// set means positive. A long delta is a signed 16-bit value. With neither
					// short nor long, the SAME_X bit means the delta is zero.
					if ((flags[i] & (byte)OtfSimpleGlyfyTableFlags.X_SHORT_VECTOR) != 0)
					{
						x = (short) PdfNumberReader.ReadByte(stream);

						if ((flags[i] & (byte)OtfSimpleGlyfyTableFlags.SAME_X_FEATURE_TABLE) == 0)
						{
							x = (short) -x;
						}
					}
					else if ((flags[i] & (byte)OtfSimpleGlyfyTableFlags.SAME_X_FEATURE_TABLE) == 0)
					{
						x = PdfNumberReader.ReadShort(stream, this.m_readBuffer);
					}

					// Coordinates are stored as deltas and summed here: deltas 100 and -20 give x
					// values 100 and 80.
					xValue += x;
					points[i].X = xValue;

					// Clears bits 0x02 and 0x10. BuildGlyphPath reads only the low two bits, so
					// after this only bit 0 (the on-curve bit) can be set among them.
					flags[i] = (byte) (flags[i] & ~0x12);
				}

				x = 0;
				xValue = 0;
				// The y pass mirrors the x pass with the Y flag bits, and the x-named locals are
				// reused for y.
				for (i = 0; i < pointCount; i++)
				{
					x = 0;

					if ((flags[i] & (byte)OtfSimpleGlyfyTableFlags.Y_SHORT_VECTOR) != 0)
					{
						x = (short)PdfNumberReader.ReadByte(stream);

						if ((flags[i] & (byte)OtfSimpleGlyfyTableFlags.SAME_Y_FEATURE_TABLE) == 0)
						{
							x = (short)-x;
						}
					}
					else if ((flags[i] & (byte)OtfSimpleGlyfyTableFlags.SAME_Y_FEATURE_TABLE) == 0)
					{
						x = PdfNumberReader.ReadShort(stream, this.m_readBuffer);
					}

					xValue += x;
					points[i].Y = xValue;


					flags[i] = (byte)(flags[i] & ~0x12);
				}

				// The four extra points are appended after the real ones, and pointCount grows to
				// include them, so the shift and the transform also cover them.
				Array.Copy(dummyPoints, 0, points, pointCount, dummyPoints.Length);
				pointCount += dummyPoints.Length;

				// When the first extra point has a non-zero x, every point is shifted left by that
				// amount.
				if (dummyPoints[0].X != 0)
				{
					double xValue2 = dummyPoints[0].X;

					for (i = 0; i < pointCount; i++)
					{
						points[i].X = points[i].X - xValue2;
					}
				}

				// The transform is applied in font units, before the scaling to 1000 units per em
				// in BuildGlyphPath.
				if (transform != null)
				{
					transform.TransformPoints(points);
				}

				try
				{
					// Contour end indices refer only to real points, so the appended points take
					// no part in the outline. A failure while building is swallowed and the glyph
					// adds nothing.
					PdfPath clip = this.BuildGlyphPath(endOfContourLenghts, points, flags);

					path.AddPath(clip);
				}
				catch
				{

				}
			}
		}

		/// <summary>
		/// Decodes every component record of a composite glyph before drawing any of them. Each
		/// component is then read through ReadSimpleGlyph, which seeks the shared stream to other
		/// glyphs, so reading and drawing cannot be interleaved.
		/// </summary>
		private void ReadCompositeGlyph(Stream stream, uint[] glyphOffsets, PdfPath path)
		{
			OtfCompositeGlyph compositeGlyph = null;

			ushort flags = 0;

			List<OtfCompositeGlyph> glyphList = new List<OtfCompositeGlyph>();

			// Skips the composite glyph's bounding box. numberOfContours was already consumed by
			// GetGlyphPath.
			PdfNumberReader.ReadShort(stream, this.m_readBuffer);
			PdfNumberReader.ReadShort(stream, this.m_readBuffer);
			PdfNumberReader.ReadShort(stream, this.m_readBuffer);
			PdfNumberReader.ReadShort(stream, this.m_readBuffer);

			// Records continue while bit 0x20 is set, so the last component is the first one
			// without it.
			do
			{
				compositeGlyph = new OtfCompositeGlyph();

				glyphList.Add(compositeGlyph);

				flags = PdfNumberReader.ReadUShort(stream, this.m_readBuffer);
				compositeGlyph.Flags = flags;

				compositeGlyph.GlyphIndex = PdfNumberReader.ReadUShort(stream, this.m_readBuffer);
				compositeGlyph.XScale = 1.0;
				compositeGlyph.YScale = 1.0;

				// Bit 1 selects two signed 16-bit arguments; otherwise each argument is a signed
				// byte.
				if ((flags & 1) == 1)
				{
					compositeGlyph.Argument1 = PdfNumberReader.ReadShort(stream, this.m_readBuffer);
					compositeGlyph.Argument2 = PdfNumberReader.ReadShort(stream, this.m_readBuffer);
				}
				else
				{
					compositeGlyph.Argument1 = (sbyte) PdfNumberReader.ReadByte(stream);
					compositeGlyph.Argument2 = (sbyte) PdfNumberReader.ReadByte(stream);
				}

				// Scale forms are exclusive and tested in order. Bit 8 gives one uniform F2Dot14
				// scale, bit 0x40 separate x and y scales, and bit 0x80 a 2x2 matrix read as
				// XScale, Scale01, Scale10, YScale. The exact flag value 0x110F is also read as a
				// 2x2 matrix.
				if ((flags & 8) == 8)
				{
					compositeGlyph.XScale = PdfNumberReader.ReadF2Dot14(stream, this.m_readBuffer);
					compositeGlyph.YScale = compositeGlyph.XScale;
				}
				else if ((flags & 0x40) == 0x40)
				{
					compositeGlyph.XScale = PdfNumberReader.ReadF2Dot14(stream, this.m_readBuffer);
					compositeGlyph.YScale = PdfNumberReader.ReadF2Dot14(stream, this.m_readBuffer);
				}
				else if ((flags & 0x80) == 0x80 || flags == 0x110F)
				{
					compositeGlyph.XScale = PdfNumberReader.ReadF2Dot14(stream, this.m_readBuffer);
					compositeGlyph.Scale01 = PdfNumberReader.ReadF2Dot14(stream, this.m_readBuffer);
					compositeGlyph.Scale10 = PdfNumberReader.ReadF2Dot14(stream, this.m_readBuffer);
					compositeGlyph.YScale = PdfNumberReader.ReadF2Dot14(stream, this.m_readBuffer);
				}
			} while ((flags & 0x20) != 0);

			int i = 0;
			for (i = 0; i < glyphList.Count; i++)
			{
				compositeGlyph = glyphList[i];

				// Each component starts from the identity, so one without its own offset or scale
				// does not keep the previous component's values.
				double a = 1.0, b = 0.0, c = 0.0, d = 1.0, e = 0.0, f = 0.0;

				// Bit 2 makes the arguments an x/y offset; without it the component keeps a zero
				// offset.
				if ((compositeGlyph.Flags & 2) == 2)
				{
					e = compositeGlyph.Argument1;
					f = compositeGlyph.Argument2;
				}

				if (((compositeGlyph.Flags & 8) == 8) || ((compositeGlyph.Flags & 64) == 64))
				{
					a = compositeGlyph.XScale;
					d = compositeGlyph.YScale;
				}

				// The 2x2 case takes the arguments as the offset even when bit 2 is clear.
				if (((compositeGlyph.Flags & 128) == 128) || compositeGlyph.Flags == 0x110F)
				{
					e = compositeGlyph.Argument1;
					f = compositeGlyph.Argument2;
					a = compositeGlyph.XScale;
					b = compositeGlyph.Scale01;
					c = compositeGlyph.Scale10;
					d = compositeGlyph.YScale;
				}


				// Maps (x, y) to (a*x + c*y + e, b*x + d*y + f). For example, XScale 0.5 with
				// offset (100, 0) turns point (200, 40) into (200, 20).
				PdfMatrix matrix = new PdfMatrix(a, b, c, d, e, f);

				this.ReadSimpleGlyph(stream, glyphOffsets, compositeGlyph.GlyphIndex, path, matrix);
			}
		}

		/// <summary>
		/// Builds PDF path segments from TrueType contours. Coordinates are scaled by 1000 over the
		/// font's units per em, so x = 1024 becomes 500 with 2048 units per em. Returns
		/// null, dropping the whole glyph, on a flag value it cannot place.
		/// </summary>
		private PdfPath BuildGlyphPath(ushort[] contourEndPoints, PdfPoint[] points, byte[] pointFlags)
		{
			// Walks each contour from its first point j to its end point k. Runs of off-curve
			// points become quadratic segments joined at implied midpoints, and a contour is
			// closed by a line or curve back to its start. All coordinates are scaled by
			// 1000/unitsPerEm as they are emitted.
			PdfPath containerSet = new PdfPath();
			int unitsPerEm = this.m_headTable.UnitsPerEm;
			int j = 0;

			for (int j0 = 0; j0 < contourEndPoints.Length; j0++)
			{
				bool state = true;

				int k = contourEndPoints[j0];

				double x0 = points[j].X;
				double y0 = points[j].Y;
				double x1 = points[k].X;
				double y1 = points[k].Y;
				double x3 = x0;
				double y3 = y0;

				// Low flag value 1 marks an on-curve point, 0 an off-curve quadratic control, and
				// 2 or 3 a cubic control pair. A contour starting on a cubic control cannot be
				// placed.
				byte flag1 = (byte) (pointFlags[j] & 3);

				if (flag1 == 2)
				{
					return null;
				}

				// An off-curve first point needs another start. If the last point is on-curve, the
				// contour starts there and k is lowered so that point is not drawn again.
				// Otherwise it starts at the midpoint: first (0,0) and last (100,0) give (50,0).
				if (flag1 == 0)
				{
					if ((pointFlags[k] & 3) == 1)
					{
						x0 = x1;
						y0 = y1;
						k--;
					}
					else
					{
						x0 = (x0 + x1) / 2;
						y0 = (y0 + y1) / 2;
						x1 = x0;
						y1 = y0;
					}

					// Stepping j back makes the loop below visit the original first point again,
					// this time as a control point.
					j--;
				}

				containerSet.StartSubpath(x0 * 1000 / unitsPerEm, y0 * 1000 / unitsPerEm);

				while (j < k)
				{
					j++;
					flag1 = (byte) (pointFlags[j] & 3);

					if (flag1 == 1)
					{
						containerSet.AddLineTo(points[j].X * 1000 / unitsPerEm, points[j].Y * 1000 / unitsPerEm);
					}
					else if (flag1 == 0)
					{
						// Each further off-curve point ends a quadratic at the midpoint between
						// two controls: controls (0,0) and (100,100) give a curve ending at
						// (50,50). An on-curve point ends the run with flag set.
						bool flag = false;

						x3 = points[j].X;
						y3 = points[j].Y;

						while (j < k)
						{
							j++;
							flag1 = (byte) (pointFlags[j] & 3);

							double xValue2 = points[j].X;
							double yValue2 = points[j].Y;

							if (flag1 == 1)
							{
								containerSet.AddQuadraticBezierTo(x3 * 1000 / unitsPerEm, y3 * 1000 / unitsPerEm, xValue2 * 1000 / unitsPerEm, yValue2 * 1000 / unitsPerEm);
								flag = true;
								break;
							}
							else if (flag1 == 0)
							{
								double xValue3 = (x3 + xValue2) / 2;
								double yValue3 = (y3 + yValue2) / 2;

								containerSet.AddQuadraticBezierTo(x3 * 1000 / unitsPerEm, y3 * 1000 / unitsPerEm, xValue3 * 1000 / unitsPerEm, yValue3 * 1000 / unitsPerEm);
								x3 = xValue2;
								y3 = yValue2;
							}
							else
							{
								return null;
							}
						}

						if (flag)
						{
							continue;
						}

						// The contour ended inside an off-curve run, so the last control curves
						// back to the start point. state is cleared so no closing line is added.
						containerSet.AddQuadraticBezierTo(x3 * 1000 / unitsPerEm, y3 * 1000 / unitsPerEm, x0 * 1000 / unitsPerEm, y0 * 1000 / unitsPerEm);

						state = false;

						break;
					}
					else
					{
						// A cubic needs two control points in a row. The end point is the next
						// point, or the contour's start when the contour ends first.
						if (((j + 1) > k) || ((pointFlags[j + 1] & 3) != 2))
						{
							return null;
						}

						j += 2;

						double value1 = points[j - 2].X;
						double value2 = points[j - 2].Y;
						double value3 = points[j - 1].X;
						double value4 = points[j - 1].Y;

						if (j <= k)
						{
							double val31 = points[j].X;
							double val32 = points[j].Y;

							containerSet.AddBezierTo(value1 * 1000 / unitsPerEm, value2 * 1000 / unitsPerEm, value3 * 1000 / unitsPerEm, value4 * 1000 / unitsPerEm, val31 * 1000 / unitsPerEm, val32 * 1000 / unitsPerEm);
						}
						else
						{
							containerSet.AddBezierTo(value1 * 1000 / unitsPerEm, value2 * 1000 / unitsPerEm, value3 * 1000 / unitsPerEm, value4 * 1000 / unitsPerEm, x0 * 1000 / unitsPerEm, y0 * 1000 / unitsPerEm);
							state = false;
							break;
						}
					}
				}

				// A contour that ended on a line or a cubic with its own end point gets a line
				// back to its start.
				if (state)
				{
					containerSet.AddLineTo(x0 * 1000 / unitsPerEm, y0 * 1000 / unitsPerEm);
				}

				// The next contour begins after this one's end index. This does not depend on j,
				// which the start handling above may have moved.
				j = contourEndPoints[j0] + 1;
			}

			// Only one CloseSubpath is issued, after all contours have been added.
			containerSet.CloseSubpath();

			return containerSet;
		}

		/// <summary>
		/// Built from the used-glyph map as it stands now, so it covers only glyphs recorded before
		/// this call.
		/// </summary>
		internal PdfCosStream CreateToUnicodeStream()
		{
			return PdfFont.CreateToUnicodeCMap(this.m_usedGlyphs);
		}

		/// <summary>
		/// Builds the font dictionary and records the embedded flag for Embedded. The PostScript
		/// name comes from the name table, or "Unknown" when there is none. isSymbolic chooses the
		/// Type0/CID form over the simple TrueType form.
		/// </summary>
		internal PdfCosDictionaryContainer CreateFontDictionary(bool embedded, bool isSymbolic)
		{
			Guid guid = Guid.NewGuid();
			byte[] bytes = guid.ToByteArray();
			int result = 0;

			// Folds the GUID bytes into a seed with weights 2^15 for byte 0 down to 2^0 for byte
			// 15, which is then added to the tick count.
			for (int i = 0; i < bytes.Length; i++)
			{
				result += bytes[i] * (int) Math.Pow(2, 15 - i);
			}

			Random random = new Random(Environment.TickCount + result);

			// Each value falls in 65–90, the ASCII letters A to Z.
			int letter0 = random.Next(26) + 65;
			int letter1 = random.Next(26) + 65;
			int letter2 = random.Next(26) + 65;
			int letter3 = random.Next(26) + 65;
			int letter4 = random.Next(26) + 65;
			int letter5 = random.Next(26) + 65;

			// An embedded font gets a six-letter tag and '+' before its name; a non-embedded font
			// gets only the slash.
			string subsetPrefix = embedded == false ? "/" : string.Format(System.Globalization.CultureInfo.InvariantCulture, "/{0}{1}{2}{3}{4}{5}+", (char) letter0, (char) letter1, (char) letter2, (char) letter3, (char) letter4, (char) letter5);

			string basefont = "Unknown";

			OtfNameTable nameTable = (this.GetFontTable((int) OtfTableTags.name) as OtfNameTable);

			if (nameTable != null)
			{
				basefont = nameTable.PostScriptName;
			}

			PdfCosDictionaryContainer fontDescriptor = isSymbolic ? this.CreateType0FontDictionary(subsetPrefix, basefont) : this.CreateTrueTypeFontDictionary(subsetPrefix, basefont);

			this.m_changed = embedded;

			return fontDescriptor;
		}

		/// <summary>
		/// Fills the 256 widths for character codes 0–255 that the TrueType dictionary writes as
		/// /Widths. The array stays null until this runs. A code without a glyph takes the space
		/// glyph's width, or 0 when there is no space glyph.
		/// </summary>
		internal void LoadWidths()
		{
			PdfTrueTypeFontFeatures features = new PdfTrueTypeFontFeatures();

			this.widths = new double[256];

			for (int i = 0; i < 256; i++)
			{
				int glyphIndex = this.GetGlyphIndex((char) i, features);

				if (glyphIndex != -1)
				{
					this.widths[i] = this.GetGlyphWidth(glyphIndex);
				}
				else
				{
					glyphIndex = this.GetGlyphIndex(' ', features);
					this.widths[i] = glyphIndex != -1 ? this.GetGlyphWidth(glyphIndex) : 0;
				}
			}
		}

		/// <summary>
		/// Builds a simple TrueType font with WinAnsiEncoding and codes 0–255. Its descriptor
		/// metrics come from OS/2, head and post, scaled to 1000 units per em.
		/// </summary>
		private PdfCosDictionaryContainer CreateTrueTypeFontDictionary(string subsetPrefix, string baseFont)
		{
			PdfCosDictionaryContainer fontDescriptor = new PdfCosDictionaryContainer();

			fontDescriptor[PdfNames.Type] = PdfNames.FontDescriptor;
			fontDescriptor[PdfNames.FontName] = new PdfCosName(subsetPrefix + baseFont);
			// For example, CapHeight 1434 with 2048 units per em gives 700.19, truncated to 700.
			fontDescriptor[PdfNames.CapHeight] = new PdfCosNumber((int) (this.m_os2Table.CapHeight * 1000 / (double) this.m_headTable.UnitsPerEm));
			int ascender = (int) (this.m_os2Table.STypoAscender * 1000 / (double) this.m_headTable.UnitsPerEm);

			// A typographic ascender that truncates to 0 is replaced by the cap height.
			if (ascender == 0)
			{
				ascender = (int) (this.m_os2Table.CapHeight * 1000 / (double) this.m_headTable.UnitsPerEm);
			}

			fontDescriptor[PdfNames.Ascent] = new PdfCosNumber(ascender);
			fontDescriptor[PdfNames.Descent] = new PdfCosNumber((int) (this.m_os2Table.STypoDescender * 1000 / (double) this.m_headTable.UnitsPerEm));
			fontDescriptor[PdfNames.Leading] = new PdfCosNumber((int) (this.m_os2Table.TypoLeading * 1000 / (double) this.m_headTable.UnitsPerEm));
			// StemV is a fixed 80 rather than a value read from the font.
			fontDescriptor[PdfNames.StemV] = new PdfCosNumber(80);

			if (this.m_postTable != null)
			{
				fontDescriptor[PdfNames.ItalicAngle] = new PdfCosNumber(this.m_postTable.ItalicAngle);
			}
			else
			{
				fontDescriptor[PdfNames.ItalicAngle] = new PdfCosNumber(0);
			}

			double[] bbox = new double[4] { this.m_headTable.XMin * 1000.0 / this.m_headTable.UnitsPerEm,
				this.m_headTable.YMin * 1000.0 / this.m_headTable.UnitsPerEm,
				this.m_headTable.XMax * 1000.0 / this.m_headTable.UnitsPerEm,
				this.m_headTable.YMax * 1000.0 / this.m_headTable.UnitsPerEm};

			fontDescriptor[PdfNames.FontBBox] = new PdfCosArray(bbox);
			fontDescriptor[PdfNames.Flags] = new PdfCosNumber(this.Flags);
			// The descriptor gets a null placeholder under the private key, while the font
			// dictionary carries a PendingFontProgram that refers back to this font.
			fontDescriptor[PrivateNames.FontProgram] = PdfCosNull.Instance;

			PdfCosDictionaryContainer pdfFontHandle = new PdfCosDictionaryContainer();

			pdfFontHandle[PdfNames.Type] = PdfNames.Font;
			pdfFontHandle[PdfNames.Subtype] = PdfNames.TrueType;

			pdfFontHandle[PdfNames.BaseFont] = new PdfCosName(subsetPrefix + baseFont);
			pdfFontHandle[PdfNames.Name] = new PdfCosName(subsetPrefix + baseFont);
			pdfFontHandle[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
			pdfFontHandle[PdfNames.FirstChar] = new PdfCosNumber(0);
			pdfFontHandle[PdfNames.LastChar] = new PdfCosNumber(255);

			PdfCosArray widths = new PdfCosArray(this.widths);

			pdfFontHandle[PdfNames.Widths] = widths;

			pdfFontHandle[PdfNames.FontDescriptor] = fontDescriptor;
			pdfFontHandle[PrivateNames.FontProgram] = new PendingFontProgram(this);

			return pdfFontHandle;
		}

		/// <summary>
		/// Builds a Type0 font with Identity-H encoding and one CIDFontType2 descendant. The
		/// descriptor is built the same way as in the TrueType form.
		/// </summary>
		private PdfCosDictionaryContainer CreateType0FontDictionary(string subsetPrefix, string baseFont)
		{
			PdfCosDictionaryContainer fontDescriptor = new PdfCosDictionaryContainer();

			fontDescriptor[PdfNames.Type] = PdfNames.FontDescriptor;
			fontDescriptor[PdfNames.FontName] = new PdfCosName(subsetPrefix + baseFont);
			fontDescriptor[PdfNames.CapHeight] = new PdfCosNumber((int) ((this.m_os2Table.CapHeight * 1000) / (double) this.m_headTable.UnitsPerEm));

			int ascender = (int) ((this.m_os2Table.STypoAscender * 1000) / (double) this.m_headTable.UnitsPerEm);

			if (ascender == 0)
			{
				ascender = (int) (this.m_os2Table.CapHeight * 1000 / (double) this.m_headTable.UnitsPerEm);
			}


			fontDescriptor[PdfNames.Ascent] = new PdfCosNumber(ascender);
			fontDescriptor[PdfNames.Descent] = new PdfCosNumber((int) ((this.m_os2Table.STypoDescender * 1000) / (double) this.m_headTable.UnitsPerEm));
			fontDescriptor[PdfNames.Leading] = new PdfCosNumber((int) ((this.m_os2Table.TypoLeading * 1000) / (double) this.m_headTable.UnitsPerEm));
			fontDescriptor[PdfNames.StemV] = new PdfCosNumber(80);

			if (this.m_postTable != null)
			{
				fontDescriptor[PdfNames.ItalicAngle] = new PdfCosNumber(this.m_postTable.ItalicAngle);
			}
			else
			{
				fontDescriptor[PdfNames.ItalicAngle] = new PdfCosNumber(0);
			}

			double[] bbox = new double[4] { this.m_headTable.XMin * 1000.0 / this.m_headTable.UnitsPerEm,
				this.m_headTable.YMin * 1000.0 / this.m_headTable.UnitsPerEm,
				this.m_headTable.XMax * 1000.0 / this.m_headTable.UnitsPerEm,
				this.m_headTable.YMax * 1000.0 / this.m_headTable.UnitsPerEm};

			fontDescriptor[PdfNames.FontBBox] = new PdfCosArray(bbox);
			fontDescriptor[PdfNames.Flags] = new PdfCosNumber(this.Flags);
			fontDescriptor[PrivateNames.FontProgram] = PdfCosNull.Instance;

			PdfCosDictionary cidSystemInfo = new PdfCosDictionary();

			cidSystemInfo[PdfNames.Registry] = new PdfCosString("Adobe");
			cidSystemInfo[PdfNames.Ordering] = new PdfCosString("Identity");
			cidSystemInfo[PdfNames.Supplement] = new PdfCosNumber(0);

			PdfCosDictionaryContainer cidFontHandle = new PdfCosDictionaryContainer();
			cidFontHandle[PdfNames.Type] = PdfNames.Font;
			cidFontHandle[PdfNames.Subtype] = PdfNames.CIDFontType2;
			cidFontHandle[PdfNames.BaseFont] = new PdfCosName(subsetPrefix + baseFont);
			// With an Identity CIDToGIDMap, each CID written in content is used directly as a
			// glyph index.
			cidFontHandle[PdfNames.CIDToGIDMap] = PdfNames.Identity;
			cidFontHandle[PdfNames.CIDSystemInfo] = cidSystemInfo;
			cidFontHandle[PdfNames.FontDescriptor] = fontDescriptor;
			// The /W array starts empty, so this dictionary holds no per-glyph widths.
			cidFontHandle[PdfNames.W] = new PdfCosArray();
			// Both the descendant and the Type0 dictionary carry their own PendingFontProgram for
			// this font.
			cidFontHandle[PrivateNames.FontProgram] = new PendingFontProgram(this);

			PdfCosDictionaryContainer pdfFontHandle = new PdfCosDictionaryContainer();

			pdfFontHandle[PdfNames.Type] = PdfNames.Font;
			pdfFontHandle[PdfNames.Subtype] = PdfNames.Type0;
			pdfFontHandle[PdfNames.BaseFont] = new PdfCosName(subsetPrefix + baseFont);
			pdfFontHandle[PdfNames.Encoding] = PdfNames.IdentityH;

			PdfCosArray descendantFonts = new PdfCosArray();

			descendantFonts.Add(cidFontHandle);

			pdfFontHandle[PdfNames.DescendantFonts] = descendantFonts;
			pdfFontHandle[PrivateNames.FontProgram] = new PendingFontProgram(this);

			return pdfFontHandle;
		}

		/// <summary>
		/// Builds the PDF font descriptor flags: 1 for fixed pitch, 4 (symbolic) when a (3,0) cmap
		/// subtable exists or else 32 (nonsymbolic), 64 for italic from macStyle bit 1, and 1
		/// &lt;&lt; 18 for bold from macStyle bit 0. For example, a bold italic monospaced font
		/// without a (3,0) subtable gives 1 | 32 | 64 | 262144 = 262241.
		/// </summary>
		internal int Flags
		{
			get
			{
				int value = 0;

				if (this.m_postTable != null)
				{
					if (this.m_postTable.IsFixedPitch != 0)
					{
						value |= 0x01;
					}
				}

				// This test is separate from the isSymbolic argument of CreateFontDictionary, so
				// the flag and the chosen font type can disagree.
				bool isSymbolic = this.m_cmapTable != null && this.m_cmapTable.FindEncodingRecord(3, 0) != null;

				value |= isSymbolic ? 4 : 32;

				if ((this.m_headTable.MacStyle & 2) == 2)
				{
					value |= 1 << 6;
				}

				if ((this.m_headTable.MacStyle & 1) == 1)
				{
					value |= 1 << 18;
				}

				return value;

			}
		}


		/// <summary>
		/// Written only by CreateFontDictionary and read through Embedded.
		/// </summary>
		private bool m_changed = false;
		private Dictionary<int, OtfTable> m_Tables;
		OtfMaxpTable m_maxpTable = null;
		OtfHmtxTable m_hmtxTable = null;
		OtfCmapTable m_cmapTable = null;
		OtfHeadTable m_headTable = null;
		OtfHheaTable m_hheaTable = null;
		OtfOS2Table m_os2Table = null;
		OtfPostTable m_postTable = null;
		/// <summary>
		/// A 32-byte scratch buffer that PdfNumberReader uses for every multi-byte read made by
		/// this instance.
		/// </summary>
		byte[] m_readBuffer;
		PdfTrueTypeFontFeatures m_Features;
		GsubTable m_SubstitutionToken;
		OtfGsubTable m_FeatureRecordsToken;
		OtfKernTable m_LookupTableToken;
		OtfGdefTable m_memoryService;
		/// <summary>
		/// Starts true, and CreateSubsetFontStream replaces it with the subsetter's Subset value
		/// after each call.
		/// </summary>
		bool m_subsetBuildFlag;
		double[] widths = null;
	}
}
