/*
 * Wraps a parsed TrueType/OpenType program, or a font dictionary read back from a PDF, and turns
 * text into the byte strings and widths that PDF content streams need. A font comes either from a
 * file or stream, where the parser loads the program and builds a fresh font dictionary, or from
 * an existing dictionary, where the program is parsed only when requested or found later. Both
 * paths end in LoadMetrics, which fills the width triples and metrics from whichever dictionary
 * the instance now holds. Simple /TrueType fonts write escaped single-byte literals; composite
 * fonts write two-byte glyph ids in hex strings. Subsetting records used glyphs on the program and
 * adds any missing widths to the descendant font's /W array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PDF font that has all related metadata.
	/// </summary>
	public class PdfTrueTypeFont : PdfFont
	{
		#region Private Fields

		/// <summary>
		/// Parsed font program; stays null for a dictionary-backed font without /FontFile2 until
		/// CreateUnicodeFont finds one, so every glyph method guards or requires it.
		/// </summary>
		private OtfFont font;
		internal PdfTrueTypeFontFeatures Features;
		/// <summary>
		/// Flat triples of (first code, last code, width) built by LoadWidths and searched by
		/// GetCharWidth when no program is loaded.
		/// </summary>
		private ushort[] charWidths;
		/// <summary>
		/// Reset to true by both construction paths and read by AddToSubset to decide whether
		/// original text is kept for the ToUnicode map.
		/// </summary>
		protected bool enableTextCopy; //Indicates that font can copy text from generated PDF file.
		private bool subset;
		/// <summary>
		/// Name without its subset tag, exposed through Name.
		/// </summary>
		private string baseFontName;

		#endregion Private Fields

		#region Internal Constructors

		/// <summary>
		/// The program is parsed only when unicode is set and an embedded /FontFile2 exists;
		/// otherwise the name comes from /BaseFont, e.g. "/ABCDEF+Sample" becomes "Sample" after
		/// dropping the slash and everything up to the plus sign.
		/// </summary>
		internal PdfTrueTypeFont(PdfCosDictionary dictionary, bool unicode)
		{
			Features = new PdfTrueTypeFontFeatures();
			FontDictionary = dictionary;

			PdfCosDictionary fontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (fontDescriptor != null)
			{
				PdfCosStream fileStream = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
				if (fileStream != null && unicode)
				{
					OtfStreamParser fp = new OtfStreamParser(fileStream.DecodedStream, 0, null);
					this.font = fp.LoadFont();

					baseFontName = font.FontName;
				}
				else
				{
					baseFontName = dictionary.GetString("/BaseFont", "/").Substring(1);

					int i = baseFontName.IndexOf("+");
					if (i != -1)
					{
						baseFontName = baseFontName.Substring(i + 1);
					}
				}
			}

			// /Encoding may be a bare name or a dictionary whose /BaseEncoding gives the name;
			// when neither is present an empty name is passed to CreateFromName.
			PdfCosName encodingName = dictionary[PdfNames.Encoding] as PdfCosName;
			if (encodingName == null)
			{
				PdfCosDictionary encDict = dictionary[PdfNames.Encoding] as PdfCosDictionary;
				if (encDict != null)
				{
					encodingName = encDict[PdfNames.BaseEncoding] as PdfCosName;
				}
			}
			string encoding = encodingName != null ? encodingName.Value : "";
			this.encoding = PdfEncoding.CreateFromName(encoding);

			enableTextCopy = true;
			// Must come after FontDictionary is set, because widths and metrics are read from it.
			LoadMetrics();
		}

		internal PdfTrueTypeFont(string path, int index, double size, bool embed, bool variable, PdfTrueTypeFontFeatures features)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				LoadFontFile(fs, index, size, embed, variable, features);
			}
		}

		internal PdfTrueTypeFont(Stream stream, int index, double size, bool embed, bool variable, PdfTrueTypeFontFeatures features)
		{
			LoadFontFile(stream, index, size, embed, variable, features);
		}

		/// <summary>
		/// Shares the same program, dictionary, metrics and width array references as the source,
		/// so subsetting one affects the other; Features starts empty and subset stays false, which
		/// makes the Subset setter a no-op on the copy.
		/// </summary>
		internal PdfTrueTypeFont(PdfTrueTypeFont font)
		{
			Size = font.Size;
			this.font = font.Font;
			FontDictionary = font.FontDictionary;
			fontMetrics = font.fontMetrics;
			encoding = font.Encoding;
			enableTextCopy = font.enableTextCopy;
			charWidths = font.charWidths;
			baseFontName = font.baseFontName;
			Features = new PdfTrueTypeFontFeatures();
		}

		#endregion Internal Constructors

		#region Internal Properties

		internal OtfFont Font
		{
			get { return this.font; }
			set { this.font = value; }
		}

		internal override bool UseKerning { get { return false; } }

		/// <summary>
		/// The setter acts only while subset is still true; switching it to false tells the program
		/// not to build a subset and rewrites /BaseFont and /Name without the tag, e.g.
		/// "/ABCDEF+Sample" becomes "/Sample". Names without a plus sign are written back
		/// unchanged.
		/// </summary>
		internal bool Subset
		{
			get { return subset; }
			set
			{
				if (this.subset)
				{
					this.subset = value;
					font.SubsetBuildFlag = subset;

					if (!this.subset)
					{
						string fontName = FontDictionary.GetString("/BaseFont", "");
						int index = fontName.IndexOf("+");
						if (index >= 0)
						{
							fontName = "/" + fontName.Substring(index + 1);
						}

						FontDictionary[PdfNames.BaseFont] = new PdfCosName(fontName);
						FontDictionary[PdfNames.Name] = new PdfCosName(fontName);
					}
				}
			}
		}

		/// <summary>
		/// Composite fonts take the descriptor from the first descendant font. The result scales
		/// the chosen value from 1000-unit glyph space, e.g. /Ascent 800 at Size 12 gives 9.6.
		/// </summary>
		internal override double CapHeight
		{
			get
			{
				double ascent = 750;
				PdfCosDictionary fontDescriptor = null;

				if (IsSimpleFont)
				{
					fontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
				else
				{
					fontDescriptor = ((FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0] as PdfCosDictionary)[PdfNames.FontDescriptor] as PdfCosDictionary;
				}

				// This order is the reverse of CidDictionaryFont's: /Ascent comes first, then
				// /CapHeight, then 750.
				ascent = fontDescriptor.GetNumber("/Ascent", -1);
				if (ascent < 0)
				{
					ascent = fontDescriptor.GetNumber("/CapHeight", -1);
					if (ascent < 0)
					{
						ascent = 750;
					}
				}

				return Size * ascent / 1000;
			}
		}

		/// <summary>
		/// Falls back to Size unless ascent plus descent magnitude exceeds 1000 units; e.g. Ascent
		/// 900 and Descent -300 give 1200, so Size 10 yields 12.
		/// </summary>
		internal override double LineHeight
		{
			get
			{
				double lineHeight = Size;

				double height = fontMetrics.Ascent + Math.Abs(fontMetrics.Descent);
				if (height > 1000)
				{
					lineHeight = height / 1000 * Size;
				}

				return lineHeight;
			}
		}

		/// <summary>
		/// Only subtype /TrueType counts as simple; any other subtype is handled as a composite
		/// font with /DescendantFonts.
		/// </summary>
		internal override bool IsSimpleFont => FontDictionary.GetString("/Subtype", "") == "/TrueType";

		/// <summary>
		/// Gets the font name.
		/// </summary>
		/// <value>
		/// The font name.
		/// </value>
		public string Name => baseFontName; 
		  
		#endregion Internal Properties

		#region Private Methods

		/// <summary>
		/// Stores the size and features first, then extends the default table tag list with any
		/// tags the features request before parsing, so those tables are read from the stream.
		/// </summary>
		private void LoadFontFile(Stream stream, int index, double size, bool embed, bool variable, PdfTrueTypeFontFeatures features)
		{
			this.Size = size;
			if (features == null)
			{
				features = new PdfTrueTypeFontFeatures();
			}
			this.Features = features;

			int[] tables = OtfParser.DefaultTableTags;
			if (Features != null)
			{
				int[] userTables = Features.BatchBuildClient();
				if (userTables.Length > 0)
				{
					int[] allTables = new int[tables.Length + userTables.Length];
					Array.Copy(tables, allTables, tables.Length);
					Array.Copy(userTables, 0, allTables, tables.Length, userTables.Length);

					tables = allTables;
				}
			}

			OtfStreamParser fp = new OtfStreamParser(stream, index, tables);
			// The variable flag goes to the parser here and is later passed on as the unicode
			// argument of InitializeFont.
			font = fp.LoadFont(Features, variable);

			InitializeFont(embed, variable);
		}

		/// <summary>
		/// Requires font to be loaded; the dictionary it creates is what LoadMetrics reads next.
		/// </summary>
		private void InitializeFont(bool embed, bool unicode)
		{
			// New fonts start subset; Subset can turn this off only once.
			this.subset = true;
			this.enableTextCopy = true;
			// Fonts built from a file or stream always use the shared single-byte encoding,
			// regardless of what the program contains.
			this.encoding = SingleByteEncoding.Shared;
			this.baseFontName = font.FontName;
			FontDictionary = font.CreateFontDictionary(embed, unicode);
			LoadMetrics();
		}


		/// <summary>
		/// Widths load first; the descriptor comes from the font dictionary, or else from the first
		/// descendant font. When no descriptor is found, fontMetrics keeps its previous value.
		/// </summary>
		private void LoadMetrics()
		{
			LoadWidths();

			PdfCosDictionary fontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (fontDescriptor == null)
			{
				PdfCosArray descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFonts != null)
				{
					PdfCosDictionary descFont = descendantFonts[0] as PdfCosDictionary;
					if (descFont != null)
					{
						fontDescriptor = descFont[PdfNames.FontDescriptor] as PdfCosDictionary;
					}
				}
			}

			if (fontDescriptor != null)
			{
				string fontName = PdfSyntaxHelper.UnescapeName(fontDescriptor.GetString("/FontName", "/").Substring(1));

				PdfCosArray bbox = fontDescriptor[PdfNames.FontBBox] as PdfCosArray;
				if (bbox == null)
				{
					// A missing bounding box becomes all zeros, just as each missing number below
					// defaults to 0.
					bbox = new PdfCosArray(new double[] { 0, 0, 0, 0 });
				}

				double ascent = fontDescriptor.GetNumber("/Ascent", 0);
				double descent = fontDescriptor.GetNumber("/Descent", 0);
				double leading = fontDescriptor.GetNumber("/Leading", 0);
				double capHeight = fontDescriptor.GetNumber("/CapHeight", 0);
				double xHeight = fontDescriptor.GetNumber("/XHeight", 0);
				double stemV = fontDescriptor.GetNumber("/StemV", 0);
				double stemH = fontDescriptor.GetNumber("/StemH", 0);
				double avgWidth = fontDescriptor.GetNumber("/AvgWidth", 0);
				double maxWidth = fontDescriptor.GetNumber("/MaxWidth", 0);

				fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bbox.GetDoubleArray());
			}
		}

		/// <summary>
		/// Produces triples for GetCharWidth from one of three sources, tried in order: simple
		/// /Widths, composite /W, or only /DW.
		/// </summary>
		private void LoadWidths()
		{
			List<ushort> widthList = new List<ushort>();
			PdfCosArray w = null;
			PdfCosNumber dw = null;

			PdfCosArray widths = FontDictionary[PdfNames.Widths] as PdfCosArray;
			if (widths == null)
			{
				PdfCosArray descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendantFonts != null)
				{
					PdfCosDictionary descFont = descendantFonts[0] as PdfCosDictionary;
					if (descFont != null)
					{
						w = descFont[PdfNames.W] as PdfCosArray;
						dw = descFont[PdfNames.DW] as PdfCosNumber;
					}
				}
			}

			if (widths != null)
			{
				int firstChar = FontDictionary.GetInt("/FirstChar", 0);

				for (int i = 0; i < widths.Length; i++)
				{
					double charWidth = widths.GetElementAsNumber(i);
					// Each /Widths entry covers one code, so first and last are equal; e.g.
					// FirstChar 32 with [250 333] gives (32,32,250),(33,33,333).
					widthList.Add((ushort)firstChar);
					widthList.Add((ushort)firstChar);
					widthList.Add((ushort)charWidth);
					firstChar++;
				}
			}
			else if (w != null)
			{
				PdfCosArray array = null;

				int len = w.Length;

				int i = 0;
				// /W mixes two forms: "c [w1 w2 ...]" assigns consecutive codes starting at c, and
				// "cfirst clast w" gives one width to a whole range.
				while (i < len)
				{
					ushort charCode = (ushort)w.GetElementAsNumber(i);
					array = w[i + 1] as PdfCosArray;
					if (array != null)
					{
						int len1 = array.Length;
						for (ushort j = 0; j < len1; j++)
						{
							ushort charWidth = (ushort)array.GetElementAsNumber(j);

							widthList.Add((ushort)(charCode + j));
							widthList.Add((ushort)(charCode + j));
							widthList.Add(charWidth);
						}

						i += 2;
					}
					else
					{
						ushort charCode1 = (ushort)w.GetElementAsNumber(i + 1);
						ushort charWidth = (ushort)w.GetElementAsNumber(i + 2);

						widthList.Add(charCode);
						widthList.Add(charCode1);
						widthList.Add(charWidth);

						i += 3;
					}
				}
			}
			else if (dw != null)
			{
				// With only /DW, a single triple spans every 16-bit code.
				widthList.Add((ushort)0);
				widthList.Add((ushort)65535);
				widthList.Add((ushort)dw.Value);
			}

			this.charWidths = widthList.ToArray();
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Looks for a program in the embedded /FontFile2 first, then in a system font with the
		/// tag-free base name; the program found is also kept on this instance. Without one, the
		/// current instance is returned unchanged.
		/// </summary>
		internal PdfTrueTypeFont CreateUnicodeFont()
		{
			PdfTrueTypeFont font = this;

			if (this.font == null)
			{
				PdfCosDictionary fontDescriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				if (fontDescriptor != null)
				{
					PdfCosStream fileStream = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
					if (fileStream != null)
					{
						OtfStreamParser fp = new OtfStreamParser(fileStream.DecodedStream, 0, null);
						this.font = fp.LoadFont();
					}
					else
					{
						Stream s = OtfParser.FindSystemFontStream(BaseFontNameWithoutSubsetTag, 0);
						if (s != null)
						{
							OtfStreamParser so = new OtfStreamParser(s);
							this.font = so.LoadFont();
							s = null;
						}
					}
				}
			}

			if (this.font != null)
			{
				// Passing false keeps the constructor from parsing the stream again; the
				// dictionary is then replaced by a freshly generated embedded Unicode one and
				// metrics are reloaded from it.
				font = new PdfTrueTypeFont(FontDictionary, false);
				font.font = this.font;
				font.FontDictionary = this.font.CreateFontDictionary(true, true);
				font.Size = Size;
				font.LoadMetrics();
			}

			return font;
		}

		internal override double GetTextWidth(string text)
		{
			if (UseKerning)
			{
				double l_height = 0;

				if (text != null)
				{
					if (text.Length == 1)
					{
						l_height = GetCharWidth(text[0]);
					}
					else
					{
						int charIndex = font.GetGlyphIndex(text[0], this.Features);
						l_height = font.GetGlyphWidth(charIndex);

						for (int i = 1; i < text.Length; i++)
						{
							int newCharIndex = font.GetGlyphIndex(text[i], this.Features);
							int cwidth = font.GetGlyphWidth(newCharIndex);
							l_height += cwidth;

							short kerning = font.GetKerning(charIndex, newCharIndex);
							l_height += kerning;

							charIndex = newCharIndex;
						}
					}
				}


				double italicAngle = 0;

				if (Bold)
				{
					if (Italic)
					{
						italicAngle = Size / 10.0 * 0.39;
					}
				}

				return l_height * Size / 1000.0 + italicAngle;
			}
			// Kerning is reported off, so measurement defers to the base class.
			return base.GetTextWidth(text);
		}

		#endregion Public Methods

		#region Public Properties

		/// <summary>
		/// Composite fonts with a program write two big-endian bytes per UTF-16 unit; a glyph id
		/// below zero leaves its two bytes as zero.
		/// </summary>
		public override byte[] EncodeString(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			byte[] buffer = null;
			if (IsSimpleFont)
			{
				text = EscapeString(text);

				buffer = SingleByteEncoding.Shared.Encode(text);
			}
			else if (this.font != null)
			{
				buffer = new byte[text.Length * 2];

				for (int i = 0; i < text.Length; i++)
				{
					int gid = font.GetGlyphIndex(text[i], this.Features);
					if (gid >= 0)
					{
						// Glyph 0x01A3 becomes bytes 0x01 and 0xA3.
						buffer[2 * i] = (byte)((gid >> 8) & (0xFF));
						buffer[2 * i + 1] = (byte)((gid) & (0xFF));
					}
				}
			}
			else
			{
				buffer = encoding.Encode(text);
			}

			return buffer;
		}

		/// <summary>
		/// Returns the operand including its delimiters: a parenthesised literal for simple fonts,
		/// or a hex string for composite ones, itself encoded as single-byte text.
		/// </summary>
		internal override byte[] EncodeStringOperand(string text, bool unicode)
		{
			byte[] buffer = null;
			if (IsSimpleFont)
			{
				//Non-Unicode symbol handling.
				text = "(" + EscapeString(text) + ")";

				buffer = encoding.Encode(text);
			}
			else
			{
				StringBuilder sb = new StringBuilder("<");
				if (this.font != null)
				{
					int[] gids = font.ToCodePoints(text);
					int[] gids1 = font.GetGlyphIndices(gids, this.Features);

					// Kerned output needs Unicode mode and at least two glyphs; each non-zero
					// kerning value is negated and written between hex runs so the result can be
					// used in a TJ array.
					if (unicode && gids1.Length > 1)
					{
						int previous = gids1[0];
						sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((previous >> 8) & 0xFF), ((previous) & 0xFF));

						for (int i = 1; i < gids1.Length; i++)
						{
							int current = gids1[i];
							short kerning = font.GetKerning(previous, current);
							if (kerning != 0)
							{
								// Negating turns a negative kerning value, which tightens the
								// pair, into a positive TJ adjustment that moves the next glyph
								// left.
								sb.AppendFormat(CultureInfo.InvariantCulture, ">{0:0.####}<", -kerning);
							}

							sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((current >> 8) & 0xFF), ((current) & 0xFF));
							previous = current;
						}
					}
					else
					{
						for (int i = 0; i < gids1.Length; i++)
						{
							// Unmapped glyphs are dropped here rather than written as glyph 0.
							if (gids1[i] >= 0)
							{
								sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((gids1[i] >> 8) & 0xFF), ((gids1[i]) & 0xFF));
							}
						}
					}
				}
				else
				{
					// Without a program, the encoding's bytes are written two hex digits each.
					buffer = encoding.Encode(text);
					for (int i = 0; i < buffer.Length; i++)
					{
						sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", buffer[i]);
					}
				}

				sb.Append(">");
				buffer = SingleByteEncoding.Shared.Encode(sb.ToString());
			}

			return buffer;
		}

		/// <summary>
		/// Adds extra space after each space character by inserting a negative TJ adjustment before
		/// it; the composite path requires a loaded program.
		/// </summary>
		internal override byte[] EncodeJustifiedStringOperand(string text, double justifyWidth, bool unicode)
		{
			byte[] buffer = null;
			if (IsSimpleFont)
			{
				buffer = base.EncodeJustifiedStringOperand(text, justifyWidth, false);
			}
			else
			{
				//Justification.
				int spaceCount = 0;
				for (int i = 0; i < text.Length; i++)
				{
					if (text[i] == ' ')
					{
						spaceCount++;
					}
				}

				string justW = "";
				if (spaceCount > 0)
				{
					// Worked example: justify width 200, text width 180, four spaces, Size 10 give
					// 1000*20/4/10 = 500, written as ">-500<".
					double wordSpacing = 1000.0 * (justifyWidth - GetTextWidth(text)) / spaceCount / Size;
					justW = string.Format(CultureInfo.InvariantCulture, ">-{0:0.######}<", wordSpacing);
				}

				//Kerning and ToUnicode.
				StringBuilder sb = new StringBuilder("<");
				if (unicode)
				{
					// Only this branch applies kerning; it interleaves kerning and justification
					// adjustments between two-byte glyph ids.
					if (text.Length > 1)
					{
						int charIndex = font.GetGlyphIndex(text[0], this.Features);
						sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((charIndex >> 8) & 0xFF), ((charIndex) & 0xFF));
						for (int i = 1; i < text.Length; i++)
						{
							int newCharIndex = font.GetGlyphIndex(text[i], this.Features);

							short kerning = font.GetKerning(charIndex, newCharIndex);
							if (kerning != 0)
							{
								sb.AppendFormat(CultureInfo.InvariantCulture, ">{0:0.####}<", -kerning);
							}
							if (text[i] == ' ')
							{
								sb.Append(justW);
							}
							sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((newCharIndex >> 8) & 0xFF), ((newCharIndex) & 0xFF));
							charIndex = newCharIndex;
						}
					}
					else
					{
						for (int i = 0; i < text.Length; i++)
						{
							if (text[i] == ' ')
							{
								sb.Append(justW);
							}
							int charIndex = font.GetGlyphIndex(text[i], this.Features);
							//Glyph not found - print empty symbol.
							if (charIndex == -1)
							{
								// Missing glyphs are written as glyph 0.
								charIndex = 0;
							}
							sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((charIndex >> 8) & 0xFF), ((charIndex) & 0xFF));
						}
					}
				}
				else
				{
					for (int i = 0; i < text.Length; i++)
					{
						if (text[i] == ' ')
						{
							sb.Append(justW);
						}
						int charIndex = font.GetGlyphIndex(text[i], this.Features);
						//Glyph not found - print empty symbol.
						if (charIndex == -1)
						{
							charIndex = 0;
						}
						sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", ((charIndex >> 8) & 0xFF), ((charIndex) & 0xFF));
					}
				}


				sb.Append(">");
				buffer = SingleByteEncoding.Shared.Encode(sb.ToString());
			}

			return buffer;
		}

		/// <summary>
		/// Besides marking glyphs on the program, composite fonts need a /W entry for each glyph so
		/// the widths written out match the subset.
		/// </summary>
		internal void AddGlyphsToSubset(int[] gids)
		{
			this.font.AddUsedGlyphs(gids);

			if (!IsSimpleFont)
			{
				PdfCosDictionary cidFontDictionary = (FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0] as PdfCosDictionary;
				PdfCosArray widths = cidFontDictionary[PdfNames.W] as PdfCosArray;
				for (int i = 0; i < gids.Length; i++)
				{
					bool foundWidth = false;

					int gid = gids[i];
					if (gid >= 0)
					{//Find width in widths.
						// Scans both /W forms. For a range "a b w", k += 2 plus the loop's
						// increment skips three elements; for "c [..]", k++ plus the increment
						// skips two. E.g. in [10 20 500 30 [600 610]], gid 31 is found in the
						// array at 30, while gid 40 is not.
						for (int k = 0; k < widths.Length; k++)
						{
							double firstCode = widths.GetElementAsNumber(k);
							PdfCosNumber secondElement = widths.GetElement(k + 1) as PdfCosNumber;
							if (secondElement != null)
							{
								double lastCode = secondElement.Value;
								if (firstCode <= gid && gid <= lastCode)
								{
									foundWidth = true;
									break;
								}
								else
								{
									k += 2;
								}
							}
							else
							{
								PdfCosArray inner = widths[k + 1] as PdfCosArray;
								if (inner != null)
								{
									if (firstCode <= gid)
									{
										if (gid < firstCode + inner.Length)
										{
											foundWidth = true;
											break;
										}
									}
									k++;
								}
							}
						}

						// An uncovered glyph is appended as "gid [width]", using the program's
						// width.
						if (!foundWidth)
						{
							double width = this.font.GetGlyphWidth(gid);

							PdfCosArray inner = new PdfCosArray(new double[] { width });
							widths.Add(new PdfCosNumber(gid));
							widths.Add(inner);
						}
					}
				}
			}
		}

		/// <summary>
		/// Text is converted to code points and then to glyph ids before subsetting; the raw text
		/// is also recorded only when text copy is enabled.
		/// </summary>
		internal override void AddToSubset(string text)
		{
			if (this.font != null)
			{
				int[] gids = this.font.ToCodePoints(text);
				int[] mappedGids = this.font.GetGlyphIndices(gids, this.Features);
				AddGlyphsToSubset(mappedGids);

				//Prepare ToUnicode CMap - need to keep original text.
				if (enableTextCopy)
				{
					this.font.AddUsedGlyphs(text, this.Features);
				}
			}
		}

		/// <summary>
		/// Returns 0 when no program is loaded; the program width is narrowed to 16 bits.
		/// </summary>
		internal UInt16 GetGlyphWidth(int gid)
		{
			UInt16 width = 0;
			if (this.font != null)
			{
				width = (UInt16)font.GetGlyphWidth((gid));
			}

			return width;
		}

		/// <summary>
		/// Sums per-glyph widths in font units, so glyphs without a program contribute 0.
		/// </summary>
		internal int GetTotalGlyphWidth(int[] gids)
		{
			int totalWidth = 0;

			for (int i = 0; i < gids.Length; i++)
			{
				totalWidth += GetGlyphWidth(gids[i]);
			}

			return totalWidth;
		}

		/// <summary>
		/// Gets glyph em width.
		/// </summary>
		/// <param name="glyph">The glyph.</param>
		/// <returns>Width of glyph.</returns>
		public int GetGlyphEmWidth(int glyph)
		{
			// Returns the program's advance width, or 0 when no program is loaded.
			int width = 0;
			if (this.font != null)
			{
				width = this.font.GetGlyphAdvanceWidth(glyph);
			}
			return width;
		}

		/// <summary>
		/// Updates font subset using characters.
		/// </summary>
		/// <param name="chars">The characters.</param>
		public void UpdateCharsSubset(char[] chars)
		{
			string text = new string(chars);
			AddToSubset(text);
		}

		/// <summary>
		/// Updates font subset using glyph codes.
		/// </summary>
		/// <param name="glyphs">The glyph indexes.</param>
		public void UpdateGlyphsSubset(int[] glyphs)
		{
			AddGlyphsToSubset(glyphs);
		}

		/// <summary>
		/// With a program, the width comes from the mapped glyph; otherwise the first triple whose
		/// range holds the code wins, e.g. with (65,65,722) 'A' gives 722. Unmatched codes and zero
		/// widths become 1000.
		/// </summary>
		public override double GetCharWidth(char charCode)
		{
			double width = 0;
			if (this.font != null)
			{
				int glyphIndex = font.GetGlyphIndex(charCode, this.Features);
				width = font.GetGlyphWidth(glyphIndex);
			}
			else
			{
				if (this.charWidths != null)
				{
					for (int i = 0; i < this.charWidths.Length; i += 3)
					{
						if (charCode >= this.charWidths[i] && charCode <= this.charWidths[i + 1])
						{
							width = this.charWidths[i + 2];
							break;
						}
					}
				}

				if (width == 0)
				{
					width = 1000;
				}
			}

			return width;
		}

		/// <summary>
		/// Gets glyph path at current size.
		/// </summary>
		/// <param name="codePoint">The code point.</param>
		/// <returns>Instance of <see cref="PdfPath"/> for glyph.</returns>
		public PdfPath GetGlyphOutline(int codePoint)
		{
			PdfPath path = null;

			// Requires a loaded program; returns null when the code point has no glyph.
			int g = this.font.GetGlyphIndexForCodePoint(codePoint, Features);
			if (g != -1)
			{
				path = font.GetGlyphPath(g);
			}

			return path;
		}

		#endregion Public Properties
	}
}
