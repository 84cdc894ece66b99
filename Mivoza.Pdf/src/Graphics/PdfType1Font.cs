/*
 * Builds a simple PDF font of subtype Type1, either from a metrics stream plus an optional font
 * program or from a font dictionary that already exists in a document. The stream route parses AFM
 * or PFM metrics, fills a 256-entry width table and writes a font dictionary with a descriptor
 * and, when embedding, a compressed FontFile stream. The dictionary route reads Widths, FirstChar
 * and LastChar into the same table and builds the encoding from the Encoding entry. Both routes
 * end with LoadFontMetrics, which reads the descriptor back into fontMetrics, so it must run after
 * FontDictionary is set.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.NetStandard;
using System.IO;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF Type 1 Font, get it by importing metrics from adobe font metrics, or burn in a PDF document.
    /// </summary>
    public class PdfType1Font : PdfFont
    {
        /// <summary>
        /// Width for each single-byte code 0..255, in the metrics' units and not scaled by Size. It
        /// stays null when a loaded dictionary has no Widths array, and GetCharWidth then returns 0
        /// for every character.
        /// </summary>
        double[] afmWidthTable;

        #region Constructors

        /// <summary>
        /// Shared by the public factories. isAfm selects the text AFM parser or the binary
        /// PfmParser, and either result goes to CreateFontDictionary. The font stream is read only
        /// when embed is true; with embed false it is passed on as null and never touched.
        /// </summary>
        internal PdfType1Font(Stream metricsStream, bool isAfm, Stream fontStream, double size, bool embed)
        {

            this.Size = size;
            Type1FontMetrics afmFont = null;
            if (isAfm)
            {
                afmFont = AfmParser.Parse(metricsStream);
            }
            else
            {
                PfmParser pfmParser = new PfmParser("");
                afmFont = pfmParser.Parse(metricsStream);
            }

            // CreateFontDictionary also fills afmWidthTable as a side effect, so this route needs
            // no separate width load.
            this.FontDictionary = this.CreateFontDictionary(afmFont, embed ? fontStream : null);
            // Fonts built from metrics always use the shared single-byte encoding rather than
            // anything taken from the metrics; EncodeStringOperand reads this field.
            this.encoding = SingleByteEncoding.Shared;
            // Runs last because it reads the FontDescriptor entry of the dictionary assigned just
            // above.
            this.LoadFontMetrics();
        }

        /// <summary>
        /// Initializes a new instance of the PdfType1Font class from an existing font dictionary, the font dictionary 
        /// must specify a Type1Font font subtype.
        /// </summary>
        /// <param name="cosFontDictionary">A font dictionary object.</param>
        internal PdfType1Font(PdfCosDictionary cosFontDictionary)
        {
            this.FontDictionary = cosFontDictionary;

            // If Widths is missing or is not an array, afmWidthTable stays null and every width
            // later reads as 0.
            PdfCosArray widthsCosArray = cosFontDictionary[PdfNames.Widths] as PdfCosArray;
            if (widthsCosArray != null)
            {
                //get font supported character widths
                double[] widthArray = widthsCosArray.GetDoubleArray();
                // Missing FirstChar and LastChar default to 0 and 255, which covers all 256 codes.
                // Example: FirstChar 32 and LastChar 126 with a 95-entry Widths array fill codes
                // 32..126, while codes 0..31 and 127..255 stay 0.
                int firstChar = cosFontDictionary.GetInt("/FirstChar", 0);
                int lastChar = cosFontDictionary.GetInt("/LastChar", 255);

                this.afmWidthTable = new double[256];

                //pupulate complete character width table and fill empty values with zero
                for (int currCharCode = firstChar; currCharCode <= lastChar; currCharCode++)
                {
                    // The Widths index is offset by firstChar. Codes must lie in 0..255 and Widths
                    // must hold at least LastChar - FirstChar + 1 numbers, or the indexing throws.
                    this.afmWidthTable[currCharCode] = widthArray[currCharCode - firstChar];
                }
            }

            //populate encoding differences
            this.encoding = PdfEncoding.CreateFromCosObject(cosFontDictionary[PdfNames.Encoding]);
            // The encoding comes from the document's own entry, so any differences stored there
            // apply when this font encodes strings.
            this.LoadFontMetrics();
        }

        #endregion

        #region Public API Methods

        /// <summary>
        /// Initializes a new instance of the PdfType1Font class with specified Adobe Font Metrics, use this function to bring your own imported fonts.
        /// </summary>
        /// <param name="metricsFile">A string that contains the path of the file that represent the font metrics ( .afm ).</param>
        /// <param name="fontFile">A string that contains the path of the Type 1 font file ( .pfb or .pfa ).</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        /// <returns>A PDF Type1 font.</returns>
        public static PdfType1Font CreateWithAfmMetrics(string metricsFile, string fontFile, double size, bool embed)
        {
            // Both files are opened for shared read, even when embed is false. They are closed as
            // soon as the stream overload returns, so everything the font needs is read inside
            // that call.
            using (FileStream afmFileStream = new FileStream(metricsFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream pfbFileStream = new FileStream(fontFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return CreateWithAfmMetrics(afmFileStream, pfbFileStream, size, embed);
            }
        }

        /// <summary>
        /// Same file handling as the AFM overload; only the metrics format differs.
        /// </summary>
        public static PdfType1Font CreateWithPfmMetrics(string metricsFile, string fontFile, double size, bool embed)
        {
            using (FileStream pfmFileStream = new FileStream(metricsFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream pfbFileStream = new FileStream(fontFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return CreateWithPfmMetrics(pfmFileStream, pfbFileStream, size, embed);
            }
        }

        /// <summary>
        /// Initializes a new instance of the PdfType1Font class with specified Adobe Font Metrics, use this function to bring your own imported fonts.
        /// </summary>
        /// <param name="metricsStream">A stream that contains the file that represent the font metrics ( .afm ), must be positioned at the start.</param>
        /// <param name="fontStream">A string that contains the Type 1 font file ( .pfb or .pfa ), must be positioned at the start.</param>
        /// <param name="size">The font size in points.</param>
        /// <param name="embed">Indicates whether embed font in the document or not.</param>
        /// <returns>A PDF Type1 font.</returns>
        public static PdfType1Font CreateWithAfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
        {
            return new PdfType1Font(metricsStream, true, fontStream, size, embed);

        }

        public static PdfType1Font CreateWithPfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
        {
            // Differs from the AFM factory only by passing false, which sends the metrics stream
            // through PfmParser.
            return new PdfType1Font(metricsStream, false, fontStream, size, embed);
        }

        #endregion

        #region Internal Properties and Methods

        /// <summary>
        /// Builds the main font dictionary and its descriptor from parsed metrics, plus an embedded
        /// FontFile stream when type1Font is non-null. It fills afmWidthTable first because both
        /// the Widths entry written below and GetCharWidth read that table.
        /// </summary>
        private PdfCosDictionaryContainer CreateFontDictionary(Type1FontMetrics fontMetrics, Stream type1Font)
        {

            // Every code 0..255 gets a width: codes the metrics define get their own value, and
            // the rest get the space width. Example: if CharWidths holds only 32→250 and 65→722,
            // code 66 gets 250 and the table still has 256 entries.
            this.afmWidthTable = new double[256];
            //cache character widths for GetCharWidth method
            for (int i = 0; i < 256; i++)
            {
                if (fontMetrics.CharWidths.ContainsKey(i))
                {
                    this.afmWidthTable[i] = fontMetrics.CharWidths[i];
                }
                else
                {
                    this.afmWidthTable[i] = fontMetrics.SpaceWidth;
                }
            }

            PdfCosDictionaryContainer mainFontDictionary = new PdfCosDictionaryContainer();
            PdfCosDictionaryContainer fontDescriptorDictionary = new PdfCosDictionaryContainer();

            fontDescriptorDictionary[PdfNames.Type] = PdfNames.FontDescriptor;

            // The metrics name is escaped and prefixed with a slash to form a PDF name. BaseFont
            // and Name below use the same form, and LoadFontMetrics strips the slash and unescapes
            // it again.
            fontDescriptorDictionary[PdfNames.FontName] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(fontMetrics.FontName));

            fontDescriptorDictionary[PdfNames.CapHeight] = new PdfCosNumber(fontMetrics.CapHeight);
            fontDescriptorDictionary[PdfNames.Ascent] = new PdfCosNumber(fontMetrics.Ascender);
            fontDescriptorDictionary[PdfNames.Descent] = new PdfCosNumber(fontMetrics.Descender);
            fontDescriptorDictionary[PdfNames.ItalicAngle] = new PdfCosNumber(fontMetrics.ItalicAngle);
            // StemV takes the metrics' StdVW; metrics parsed from PFM always carry 80 there.
            fontDescriptorDictionary[PdfNames.StemV] = new PdfCosNumber(fontMetrics.StdVW);

            fontDescriptorDictionary[PdfNames.FontBBox] = new PdfCosArray(fontMetrics.FontBBox);
            fontDescriptorDictionary[PdfNames.Flags] = new PdfCosNumber(fontMetrics.Flags);

            //Create embedded Font object with actual metrics
            if (type1Font != null)
            {
                int[] segmentLength = new int[3];

                // ReadSegments returns the font program together with its three segment lengths,
                // which are written below as Length1, Length2 and Length3.
                PdfBlockStream fontStream = PfbFontReader.ReadSegments(type1Font, out segmentLength);

                PdfCosStream fontStreamCosObj = new PdfCosStream();
                // The compressed content becomes the stream body, so the uncompressed block stream
                // can be disposed straight away. The Filter entry below declares FlateDecode for
                // this content.
                fontStreamCosObj.InternalStream = Filter.Compress(fontStream);
                fontStream.Dispose();
                fontStream = null;

                fontStreamCosObj[PdfNames.Filter] = PdfNames.FlateDecode;
                fontStreamCosObj[PdfNames.Length1] = new PdfCosNumber(segmentLength[0]);
                fontStreamCosObj[PdfNames.Length2] = new PdfCosNumber(segmentLength[1]);
                fontStreamCosObj[PdfNames.Length3] = new PdfCosNumber(segmentLength[2]);
                fontDescriptorDictionary[PdfNames.FontFile] = fontStreamCosObj;
            }

            mainFontDictionary[PdfNames.Type] = PdfNames.Font;
            mainFontDictionary[PdfNames.Subtype] = PdfNames.Type1;
            mainFontDictionary[PdfNames.BaseFont] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(fontMetrics.FontName));
            mainFontDictionary[PdfNames.Name] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(fontMetrics.FontName));
            // The encoding name is fixed no matter what encoding the metrics describe.
            mainFontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;

            // FirstChar 0 and LastChar 255 match the 256-entry width table, so Widths holds
            // exactly 255 - 0 + 1 = 256 numbers.
            mainFontDictionary[PdfNames.FirstChar] = new PdfCosNumber(0);
            mainFontDictionary[PdfNames.LastChar] = new PdfCosNumber(255);

            PdfCosArray widthsCosArray = new PdfCosArray(afmWidthTable);
            mainFontDictionary[PdfNames.Widths] = widthsCosArray;

            mainFontDictionary[PdfNames.FontDescriptor] = fontDescriptorDictionary;

            return mainFontDictionary;
        }

        /// <summary>
        /// Rebuilds fontMetrics from the FontDescriptor entry, and every missing numeric entry
        /// reads as 0. Without a descriptor dictionary nothing is assigned, and fontMetrics keeps
        /// whatever it already held.
        /// </summary>
        private void LoadFontMetrics()
        {
            PdfCosDictionary fontDescriptorDictionary = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptorDictionary != null)
            {
                // A missing FontName falls back to "/", so Substring(1) never throws on a missing
                // entry.
                string fontName = PdfSyntaxHelper.UnescapeName(fontDescriptorDictionary.GetString("/FontName", "/").Substring(1));

                PdfCosArray cosFontBBoxArr = fontDescriptorDictionary[PdfNames.FontBBox] as PdfCosArray;
                if (cosFontBBoxArr == null)
                {
                    // A missing FontBBox becomes four zeros, so PdfFontMetrics always receives a
                    // four-number box.
                    cosFontBBoxArr = new PdfCosArray(new double[4]);
                }

                double ascent = fontDescriptorDictionary.GetNumber("/Ascent", 0);
                double descent = fontDescriptorDictionary.GetNumber("/Descent", 0);
                double leading = fontDescriptorDictionary.GetNumber("/Leading", 0);
                double capHeight = fontDescriptorDictionary.GetNumber("/CapHeight", 0);
                double xHeight = fontDescriptorDictionary.GetNumber("/XHeight", 0);
                double stemV = fontDescriptorDictionary.GetNumber("/StemV", 0);
                double stemH = fontDescriptorDictionary.GetNumber("/StemH", 0);
                double avgWidth = fontDescriptorDictionary.GetNumber("/AvgWidth", 0);
                double maxWidth = fontDescriptorDictionary.GetNumber("/MaxWidth", 0);
                this.fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, cosFontBBoxArr.GetDoubleArray());
            }
        }

        /// <summary>
        /// Scales the descriptor's CapHeight from 1000-unit glyph space to points: Size × value /
        /// 1000. A lookup default of -1 marks a missing entry; a missing or negative value falls
        /// back to Ascent, then to 750, while 0 counts as present. Example: Size 12 with CapHeight
        /// 700 gives 8.4; with neither entry it gives 12 × 750 / 1000 = 9.
        /// </summary>
        internal override double CapHeight
        {
            get
            {
                double ret = 750;
                PdfCosDictionary fdCosDict = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;

                ret = fdCosDict != null ? fdCosDict.GetNumber("/CapHeight", -1) : -1;

                if (ret < 0)
                {
                    ret = fdCosDict != null ? fdCosDict.GetNumber("/Ascent", -1) : -1;

                    if (ret < 0)
                    {
                        ret = 750;
                    }
                }

                return (this.Size * ret) / 1000.0f;
            }
        }

        /// <summary>
        /// Line height equals the font size in points and ignores ascent, descent and leading in
        /// the descriptor.
        /// </summary>
        internal override double LineHeight
        {
            get
            {
                return this.Size;
            }
        }

        internal override bool IsSimpleFont
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Wraps the escaped text in parentheses to form a PDF literal string, then encodes the
        /// whole operand, delimiters included, with this font's encoding.
        /// </summary>
        internal override byte[] EncodeStringOperand(string str, bool previousKeywordPosition)
        {
            str = "(" + EscapeString(str) + ")";
            return this.encoding.Encode(str);
        }

        /// <summary>
        /// Encodes the character with the shared single-byte encoding to get its code, then looks
        /// that code up in afmWidthTable. Returns 0 when the table is null or the code is outside
        /// it. The result is in table units, not scaled by Size.
        /// </summary>
        public override double GetCharWidth(char charCode)
        {
            byte[] encodedChars = SingleByteEncoding.Shared.Encode(charCode.ToString());
            double ret = 0;
            if (afmWidthTable != null && encodedChars[0] < afmWidthTable.Length)
            {
                ret = afmWidthTable[encodedChars[0]];
            }

            return ret;
        }

        #endregion
    }
}
