/*
 * Defines the common base for fonts. It holds the text state: size, spacing, style flags,
 * rendering mode, encoding, metrics and the underlying font dictionary. Each instance gets a
 * random subset tag. Widths come from GetCharWidth, which subclasses override, and pass through
 * GetTextWidth into GetFittedTextLength for line fitting and into EncodeJustifiedStringOperand for
 * word spacing. EncodeString and the string-operand methods turn text into content-stream bytes,
 * and EscapeString keeps the literal syntax intact. CreateFromFontDictionary picks a concrete font
 * class from a dictionary's Subtype, and CreateToUnicodeCMap builds a compressed ToUnicode CMap
 * stream from a code-to-Unicode map.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the base class for fonts used in pdf documents.
    /// </summary>
    public abstract class PdfFont
    {
        #region Public properties
        /// <summary>
        /// Gets or set the text coloring and stroking rendering mode.
        /// </summary>
        public PdfTextRenderingMode TextRenderingMode { get { return textRenderingMode; } set { textRenderingMode = value; } }

        /// <summary>
        /// Gets or sets unscaled space between adjacent characters.
        /// </summary>
        public double CharacterSpacing { get { return characterSpacing; } set { characterSpacing = value; } }

        /// <summary>
        /// Gets or sets the font encoding.
        /// </summary>
        internal PdfEncoding Encoding { get { return encoding; } set { encoding = value; } }

        /// <summary>
        /// Gets font font metrics.
        /// </summary>
        public PdfFontMetrics Metrics { get { return fontMetrics; } }

        /// <summary>
        /// Gets or sets PDF object which represents current font in PDF document.
        /// </summary>
        internal PdfCosDictionary FontDictionary { get { return fontDict; } set { fontDict = value; } }

        /// <summary>
        /// Gets a value indicating whether any unused glyphs from the font are to be removed(true) or not (false).
        /// </summary>
        internal virtual bool IsSimpleFont { get { return false; } }

        /// <summary>
        /// Gets base font name in pdf form.
        /// </summary>
        internal string BaseFontNameWithoutSubsetTag
        {
            get
            {
                string baseFontName = BaseFontName;
                // Cuts everything up to and including the first '+' and puts the leading slash
                // back, so "/ABCDEF+Name" becomes "/Name"; a name without '+' is returned
                // unchanged.
                int tagIndex = baseFontName.IndexOf("+");
                if (tagIndex >= 0)
                {
                    baseFontName = "/" + baseFontName.Substring(tagIndex + 1);
                }
                return baseFontName;
            }
        }

        /// <summary>
        /// Gets font base name.
        /// </summary>
        internal string BaseFontName { get { return fontDict.GetKeyValueAsString(PdfNames.BaseFont, "") ; } }

        /// <summary>
        /// Gets font decription flags.
        /// </summary>
        internal virtual double LineHeight { get { return 0; } }

        /// <summary>
        /// Gets the typographic ascent of the font.
        /// </summary>
        internal virtual double CapHeight { get { return 0; } }

        /// <summary>
        /// Gets or sets font size.
        /// </summary>
        public double Size { get { return size; } set { size = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether font is bold.
        /// </summary>
        public virtual bool Bold { get { return bold; } set { bold = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether font is italic.
        /// </summary>
        public virtual bool Italic { get { return italic; } set { italic = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether font is underlined.
        /// </summary>
        public bool Underline { get { return underline; } set { underline = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether font has a line through middle.
        /// </summary>
        public bool Strikethrough { get { return strikethrough; } set { strikethrough = value; } }

        /// <summary>
        /// Gets or sets the amount that strikethrough line is above the baseline, as a fraction of the font size.
        /// </summary>
        public double StrikethroughOffset { get { return strikethroughOffset; } set { strikethroughOffset = value; } }
        #endregion

        #region Internal fields
        /// <summary>
        /// The constructor overwrites this with a slash, six random characters and a plus sign.
        /// </summary>
        protected string subsetTag = "";
        private double characterSpacing = 0;
        /// <summary>
        /// Backs the Encoding property; nothing in this class assigns it except that setter.
        /// </summary>
        protected PdfEncoding encoding;
        /// <summary>
        /// Backs Metrics; this class never assigns it, so it stays null unless a subclass sets it.
        /// </summary>
        protected PdfFontMetrics fontMetrics;
        /// <summary>
        /// Null until FontDictionary is set; BaseFontName and BaseFontNameWithoutSubsetTag read
        /// from it, so it must be assigned before they are used.
        /// </summary>
        private PdfCosDictionary fontDict = null;
        /// <summary>
        /// Scales every width in GetTextWidth and divides the justification gap in
        /// EncodeJustifiedStringOperand; it starts at 0.
        /// </summary>
        private double size;
        private bool bold;
        private bool italic;
        private bool underline;
        private bool strikethrough;
        private double strikethroughOffset;
        private PdfTextRenderingMode textRenderingMode = PdfTextRenderingMode.Default;
        #endregion

        #region Construction
        /// <summary>
        /// Builds the subset tag from a Random seeded with both the GUID bytes and the tick count.
        /// Fonts created in the same tick therefore still get different seeds, and so different
        /// tags.
        /// </summary>
        internal PdfFont()
        {
            //generate six letters label
            Guid guid = Guid.NewGuid();
            byte[] guidBytes = guid.ToByteArray();
            int seed = 0;
            for (int i = 0; i < guidBytes.Length; i++)
            {
                // Byte i is weighted by 2^(15-i): the first of the 16 bytes counts 32768 times and
                // the last counts once.
                seed += guidBytes[i] * (int)Math.Pow(2, (15 - i));
            }
            Random random = new Random(Environment.TickCount + seed);

            int offset = 65;
            // random.Next(26) yields 0 to 25, so each code is one of 26 consecutive codes starting
            // at offset.
            int letterCode1 = random.Next(26) + offset;
            int letterCode2 = random.Next(26) + offset;
            int letterCode3 = random.Next(26) + offset;
            int letterCode4 = random.Next(26) + offset;
            int letterCode5 = random.Next(26) + offset;
            int letterCode6 = random.Next(26) + offset;
            // The result has the form slash, six characters, plus. InvariantCulture keeps the
            // formatting independent of the current culture.
            this.subsetTag = String.Format(CultureInfo.InvariantCulture, "/{0}{1}{2}{3}{4}{5}+", (char)letterCode1, (char)letterCode2, (char)letterCode3, (char)letterCode4, (char)letterCode5, (char)letterCode6);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Encodes string.
        /// </summary>
        /// <param name="text">String to encode.</param>
        /// <returns>Encoded string.</returns>
        public virtual byte[] EncodeString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // EncodeStringOperand(text, false) is expected to return the operand wrapped in one
            // opening and one closing byte. Copying Length - 2 bytes from index 1 drops exactly
            // those two. The base version returns null, so a subclass has to supply it.
            byte[] stringBytes = this.EncodeStringOperand(text, false); //will write "(string)"
            byte[] result = new byte[stringBytes.Length - 2]; //remove "(" and ")"
            Array.Copy(stringBytes, 1, result, 0, result.Length);
            return result;
        }
        #endregion

        #region Internal methods
        #region General
        /// <summary>
        /// Base fonts report no kerning; subclasses may override.
        /// </summary>
        internal virtual bool UseKerning { get { return false; } }

        /// <summary>
        /// Returns null here; subclasses produce the encoded, bracketed operand.
        /// </summary>
        internal virtual byte[] EncodeStringOperand(string text, bool writeMappedBytesOnly)
        {
            return null;
        }

        /// <summary>
        /// Widens every space so the text fills width. Spaces are counted on the raw text; escaping
        /// never adds or removes spaces.
        /// </summary>
        internal virtual byte[] EncodeJustifiedStringOperand(string text, double width, bool justified)
        {
            int spacesCount = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                {
                    spacesCount++;
                }
            }

            // Escaping must come before the padding is inserted; otherwise the ")" and "(" added
            // below would be escaped too.
            text = this.EscapeString(text);

            double ws = 0;
            // With no spaces there is nothing to widen, and the text is emitted without padding.
            if (spacesCount > 0)
            {
                //((w - tw)/spaces) * 1000/size
                ws = 1000 * (width - this.GetTextWidth(text)) / spacesCount / size;
                string spacePadding = string.Format(CultureInfo.InvariantCulture, ")-{0:0.######}( ", ws);
                // Each space becomes ")-500( ": the current string ends, a number follows, and a
                // new string starts with the space. Inside a TJ array a negative number moves the
                // following glyphs to the right.
                text = text.Replace(" ", spacePadding);
            }

            text = '(' + text + ')';//add brackets
            // The whole text is wrapped in parentheses, so it reads as alternating string segments
            // and numbers. The bytes use PdfCosObject.AppEncoding.
            return PdfCosObject.AppEncoding.GetBytes(text);
        }

        internal virtual string EscapeString(string text)
        {
            StringBuilder str = new StringBuilder(text);
            // Backslashes are doubled first, so the backslashes that the later replacements insert
            // are not doubled again.
            str.Replace("\\", "\\\\"); //must be first
            str.Replace("\n", "\\n");
            str.Replace("\r", "\\r");
            str.Replace("\t", "\\t");
            str.Replace("\b", "\\b");
            str.Replace("\f", "\\f");
            // Unescaped parentheses would end or nest the string literal early.
            str.Replace("(", "\\(");
            str.Replace(")", "\\)");
            return str.ToString();
        }

        /// <summary>
        /// Does nothing in the base class; subclasses that subset glyphs can record the characters
        /// used.
        /// </summary>
        internal virtual void AddToSubset(string text)
        {
        }
        #endregion

        #region Text measuring
        /// <summary>
        /// Returns how many characters of text fit on one line of the given width. Text splits into
        /// tokens: a word runs up to the next space, CR or LF, and a breaker token is that single
        /// character, or CR+LF as one token. Words are added until one would overflow. Example:
        /// width 50, "Hello" and "world" 30 each, space 5. "Hello" counts 5, the space makes 6,
        /// then 35 + 30 &gt; 50 stops the loop, so the result is 6.
        /// </summary>
        protected internal virtual int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            int result = 0;
            int nextWordLength;

            int removedLength; //for text with removed spaces
            double usedWidth = 0;

            char[] spaceChars = { ' ' };
            char[] wordBreakChars = { ' ', '\r', '\n' };

            bool isWord = false;
            bool firstWord = true;
            removedLength = 0;
            string nextText;

            //left trim if Justified option only! (other options need spaces)
            if (slo.HorizontalAlign != PdfStringHorizontalAlign.Justified)
            {
                nextText = text;
            }
            else
            {
                // Only justified lines drop leading spaces. The dropped count is kept in
                // removedLength and added to the result, so callers still advance past those
                // spaces.
                nextText = text.TrimStart(spaceChars);
                removedLength = text.Length - nextText.Length;
            }

            do
            {
                int endIndex = nextText.IndexOfAny(wordBreakChars);
                string nextWord;

                //there is breaker
                if (endIndex >= 0)
                {
                    //if breaker - is first character!
                    if (endIndex == 0)
                    {
                        // A breaker at position 0 becomes its own token of length 1, or 2 when CR
                        // is directly followed by LF, so that pair counts as one line break.
                        nextWordLength = 1;

                        //two breaks for CR+LF
                        if (nextText[0] == '\r')
                        {
                            if (nextText.Length > 1)
                            {
                                if (nextText[1] == '\n')
                                {
                                    nextWordLength = 2;
                                }
                            }
                        }
                        // Breakers are never words, so they are always counted, even past width.
                        isWord = false;
                    }
                    //not first character!
                    else
                    {
                        nextWordLength = endIndex;
                        isWord = true;
                    }

                    nextWord = nextText.Substring(0, nextWordLength);
                    nextText = nextText.Substring(nextWordLength); //next 
                }
                //no breaker (mean trimed text ends)
                else
                {
                    nextWord = nextText;
                    nextWordLength = nextWord.Length;
                    nextText = "";
                    isWord = true;
                }

                //get next word width
                double nextWordWidth = this.GetTextWidth(nextWord);

                // An overflowing word ends the line. The first word is let through so that the
                // long-word handling below can deal with it.
                if (isWord && ((usedWidth + nextWordWidth) > width))
                {
                    if (!firstWord)
                    {
                        break;
                    }
                }

                usedWidth += nextWordWidth;
                result += nextWordLength;

                if (isWord)
                {
                    if (firstWord)
                    {
                        firstWord = false;
                        // The first word alone is wider than the line.
                        if (nextWordWidth > width)
                        {
                            // With forced wrapping, result restarts at 0 and counts single
                            // characters while their summed widths fit. Example: widths 4, 4, 4
                            // and width 10 give 2. If even the first character is too wide, the
                            // count is 0.
                            if (slo.ForceLongWordsWrap)
                            {
                                //we will add character one by one
                                double prevResult = 0;
                                double charWidth = 0;
                                result = 0;

                                for (int startIndex = 0; startIndex < nextWord.Length; startIndex++)
                                {
                                    charWidth = GetTextWidth(nextWord.Substring(startIndex, 1));
                                    if ((prevResult + charWidth) > width)
                                    {
                                        break;
                                    }
                                    prevResult += charWidth;
                                    result++;
                                }
                            }
                            else
                            {
                                // Without forced wrapping, the count so far is negated. A negative
                                // count marks a first word that does not fit.
                                result = -result; //for text wrapping 
                            }
                            break;
                        }
                    }
                }

                //if this is last word in line
                if (nextWord.Length > 0)
                {
                    // A CR or LF token ends the line after it has been counted, so the line break
                    // belongs to this line.
                    if (nextWord[0] == '\r')
                    {
                        break;
                    }
                    else
                    {
                        if (nextWord[0] == '\n')
                        {
                            break;
                        }
                    }
                }

            } while (nextText != "");
      
            // Adds back the spaces trimmed for justified alignment; this happens on every exit
            // path, including a negated result.
            return result + removedLength;
        }

        /// <summary>
        /// Width of one character in thousandths of the font size, as GetTextWidth divides by 1000.
        /// The base class returns 0, so subclasses must supply real widths.
        /// </summary>
        public virtual double GetCharWidth(char charCode)
        {
            return 0;
        }
        #endregion
        #endregion

        #region Private methods
        /// <summary>
        /// Calculates pdf text width.
        /// </summary>
        /// <param name="text">String whose width should be calculated.</param>
        /// <returns>Pdf text width.</returns>
        internal virtual double GetTextWidth(string text)
        {
            double textWidth = 0;
            double charSpacingWidth = 0;
            
            if (text != null)
            {
                // Character spacing applies to the Length - 1 gaps between characters, not after
                // the last one.
                charSpacingWidth = this.CharacterSpacing * (text.Length - 1);
                for (int i = 0; i < text.Length; i++)
                {
                    textWidth += this.GetCharWidth(text[i]);
                }
            }

            double boldItalicSpacing = 0;
            if (this.Bold && this.Italic)
            {
                // Bold plus italic adds a fixed extra of Size / 10 * 0.39; at size 12 that is
                // 0.468.
                boldItalicSpacing = this.Size / 10 * 0.39;
            }

            // Example: widths 600 and 700 at size 10 with CharacterSpacing 1 give 1300 * 10 / 1000
            // + 1 = 14, or 14.39 when both Bold and Italic are set.
            return (((textWidth) * this.Size / 1000.0) + boldItalicSpacing + charSpacingWidth);
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Chooses the font class from Subtype and BaseFont. Any Subtype other than Type1, TrueType
        /// and Type0, and a Type0 without a DescendantFonts array, leaves the result null, so
        /// callers must handle null.
        /// </summary>
        internal static PdfFont CreateFromFontDictionary(PdfCosDictionary fontDict)
        {
            PdfFont font = null;
            string subType = fontDict.GetKeyValueAsString(PdfNames.Subtype, "");
            string baseFontName = fontDict.GetKeyValueAsString(PdfNames.BaseFont, "");

            switch (subType)
            {
                case "/Type1":
                    // A Type1 font without a FontDescriptor dictionary is treated as a standard
                    // font.
                    if (!(fontDict[PdfNames.FontDescriptor] is PdfCosDictionary))
                    {
                        font = new PdfStandardFont(fontDict);
                        if (fontDict[PdfNames.Encoding] == null)
                        {
                            // Writes WinAnsiEncoding into the given dictionary itself when it has
                            // no Encoding entry, so the caller's dictionary is changed.
                            fontDict[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                        }
                    }
                    else
                    {
                        int standardFontIndex = Array.IndexOf(StandardFontTables.FontNames, baseFontName);
                        if (standardFontIndex != -1)
                        {
                            // A standard font name with a descriptor but no Widths is still read
                            // as a standard font; once Widths are present, the embedded widths are
                            // used through PdfType1Font.
                            if (fontDict[PdfNames.Widths] == null)
                            {
                                font = new PdfStandardFont(fontDict);
                                break;
                            }
                        }

                        font = new PdfType1Font(fontDict);
                    }
                    break;
                case "/TrueType":
                    // The false argument is passed as given to PdfTrueTypeFont.
                    font = new PdfTrueTypeFont(fontDict, false);
                    break;
                case "/Type0":
                    if (Array.IndexOf(CjkStandardFontData.FontNames, baseFontName) > 0)
                    {
                        font = new CjkStandardFont(fontDict);
                    }
                    else
                    {
                        PdfCosArray descendantFonts = fontDict[PdfNames.DescendantFonts] as PdfCosArray;
                        if (descendantFonts != null)
                        {
                            // Only the first descendant font is examined; its subtype decides
                            // between the TrueType reader and the CID dictionary reader.
                            subType = (descendantFonts[0] as PdfCosDictionary).GetKeyValueAsString(PdfNames.Subtype, "");
                            if (subType == "/CIDFontType2")
                            {
                                font = new PdfTrueTypeFont(fontDict, false);
                            }
                            else
                            {
                                font = new CidDictionaryFont(fontDict);
                            }
                        }
                    }
                    break;
            }

            return font;
        }

        /// <summary>
        /// Writes a ToUnicode CMap: a header, a two-byte code space from 0000 to FFFF, then bfchar
        /// blocks mapping each key to the UTF-16 hex of its values. The text is Flate-compressed
        /// into a new stream.
        /// </summary>
        internal static PdfCosStream CreateToUnicodeCMap(Dictionary<int, int[]> cmap)
        {
            // A reusable scratch buffer; every piece written through it must encode to at most
            // 1024 bytes.
            byte[] buff = new byte[1024];
            PdfBlockStream binaryStream = new PdfBlockStream();
            string obj = "/CIDInit /ProcSet findresource begin\n" +
                        "12 dict begin\n" +
                        "begincmap\n" +
                        "/CIDSystemInfo << /Registry (Adobe)/Ordering (UCS)/Supplement 0>> def\n" +
                        "/CMapName /Adobe-Identity-UCS def\n" +
                        "/CMapType 2 def\n";

            int bytesWriten = PdfCosObject.AppEncoding.GetBytes(obj, 0, obj.Length, buff, 0);
            binaryStream.Write(buff, 0, bytesWriten);

            obj = "1 begincodespacerange\n" +
                  "<0000><FFFF>\n" +
                  "endcodespacerange\n";

            bytesWriten = PdfCosObject.AppEncoding.GetBytes(obj, 0, obj.Length, buff, 0);
            binaryStream.Write(buff, 0, bytesWriten);

            int mapCount = cmap.Count;

            if (mapCount > 0)
            {

                 // Each bfchar block holds at most 100 entries. For example, 250 entries are
                 // written as blocks of 100, 100 and 50, each with its own count header.
                 int bfcharCount = Math.Min(mapCount, 100);
                 int bfcharCounter = bfcharCount;

                 obj = bfcharCount + " beginbfchar\n";
                 bytesWriten = PdfCosObject.AppEncoding.GetBytes(obj, 0, obj.Length, buff, 0);
                 binaryStream.Write(buff, 0, bytesWriten);

                 foreach (var item in cmap)
                 {
                     if (item.Value.Length == 1)
                     {
                         if (item.Value[0] <= 0xFFFF)
                         {
                             // A single value in the Basic Multilingual Plane is written as four
                             // hex digits, for example "<0041> <0041>".
                             obj = string.Format("<{0:X04}> <{1:X04}>\n", item.Key, item.Value[0]);
                         }
                            else
                            {
                         //we should convert code point (int32), that represents character from supplementary plane into pair of UTF-16 units (int16) 
                         string s1 = Char.ConvertFromUtf32(item.Value[0]);
                         // A supplementary code point is split into its surrogate pair, so 0x10000
                         // is written as D800DC00.
                         obj = string.Format("<{0:X04}> <{1:X04}{2:X04}>\n", item.Key, (int)s1[0], (int)s1[1]);
                        }
                    }
                    else
                    {
                        // Several values, as for a ligature, are joined into one destination
                        // string, each converted the same way as a single value.
                        obj = string.Format("<{0:X04}> <", item.Key);
                        for (int i = 0; i < item.Value.Length; i++)
                        {
                            if (item.Value[i] <= 0xFFFF)
                            {
                                obj += string.Format("{0:X04}", item.Value[i]);
                            }
                            else
                            {
                                //we should convert code point (int32), that represents character from supplementary plane into pair of UTF-16 units (int16) 
                                string s1 = Char.ConvertFromUtf32(item.Value[i]);
                                obj += string.Format("{0:X04}{1:X04}", (int)s1[0], (int)s1[1]);
                            }
                        }

                        obj += ">\n";
                    }

                    bytesWriten = PdfCosObject.AppEncoding.GetBytes(obj, 0, obj.Length, buff, 0);
                    binaryStream.Write(buff, 0, bytesWriten);
                
                    // When the counter reaches 0, the block is closed. If entries remain, the next
                    // block header is written with the smaller of the remaining count and 100.
                    bfcharCounter--;
                    if (bfcharCounter == 0)
                    {
                        bytesWriten = PdfCosObject.AppEncoding.GetBytes("endbfchar\n", 0, 10, buff, 0);
                        binaryStream.Write(buff, 0, bytesWriten);

                        mapCount -= bfcharCount;
                        if (mapCount > 0)
                        {
                            bfcharCount = Math.Min(mapCount, 100);
                            bfcharCounter = bfcharCount;
                            obj = bfcharCount + " beginbfchar\n";
                            bytesWriten = PdfCosObject.AppEncoding.GetBytes(obj, 0, obj.Length, buff, 0);
                            binaryStream.Write(buff, 0, bytesWriten);
                        }
                    }
                }
            }

            obj = "endcmap\n" +
                  "CMapName currentdict /CMap defineresource pop\n" +
                  "end end\n";

            bytesWriten = PdfCosObject.AppEncoding.GetBytes(obj, 0, obj.Length, buff, 0);
            binaryStream.Write(buff, 0, bytesWriten);

            // The Filter entry names FlateDecode to match the Filter.Encode compression of the
            // buffered text.
            PdfCosStream streamDict = new PdfCosStream() { [PdfNames.Filter] = PdfNames.FlateDecode, InternalStream = Filter.Encode(binaryStream) };

            return streamDict;
        }
        #endregion
    }
}
