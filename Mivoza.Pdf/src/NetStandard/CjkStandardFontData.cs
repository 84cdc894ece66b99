/*
 * Supplies the standard CJK fonts as PDF Type0 fonts whose dictionaries carry names and metrics
 * but no font program. CjkStandardFontData holds 32 face names, four styles per family, plus
 * eight-entry tables indexed by family, which is the face index divided by four. CjkStandardFont
 * builds a Type0 dictionary with one CIDFontType2 descendant from those tables. LoadFontMetrics
 * then reads the descriptor back into fontMetrics, so the dictionary must exist before metrics are
 * loaded. Text is measured with fixed widths and written as hex strings of two-byte UTF-16 code
 * units.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    class CjkStandardFontData
    {
        #region "Constructors"

        public CjkStandardFontData() { }
        #endregion

        #region "Properties"
        /// <summary>
        /// Indexed directly by face index 0–31; each family takes four consecutive slots in the
        /// order plain, Bold, Italic, BoldItalic, which is why every other table is indexed by face
        /// index / 4.
        /// </summary>
        internal static string[] FontNames = new string[] 
        {
            "/HeiseiKakuGo-W5",
            "/HeiseiKakuGo-W5,Bold",
            "/HeiseiKakuGo-W5,Italic",
            "/HeiseiKakuGo-W5,BoldItalic",
            "/HeiseiMin-W3",
            "/HeiseiMin-W3,Bold",
            "/HeiseiMin-W3,Italic",
            "/HeiseiMin-W3,BoldItalic",
            "/KozMinPr6N-Regular",
            "/KozMinPr6N-Regular,Bold",
            "/KozMinPr6N-Regular,Italic",
            "/KozMinPr6N-Regular,BoldItalic",
            "/HYGoThic-Medium",
            "/HYGoThic-Medium,Bold",
            "/HYGoThic-Medium,Italic",
            "/HYGoThic-Medium,BoldItalic",
            "/HYSMyeongJo-Medium",
            "/HYSMyeongJo-Medium,Bold",
            "/HYSMyeongJo-Medium,Italic",
            "/HYSMyeongJo-Medium,BoldItalic",
            "/MHei-Medium",
            "/MHei-Medium,Bold",
            "/MHei-Medium,Italic",
            "/MHei-Medium,BoldItalic",
            "/MSung-Light",
            "/MSung-Light,Bold",
            "/MSung-Light,Italic",
            "/MSung-Light,BoldItalic",
            "/STSong-Light",
            "/STSong-Light,Bold",
            "/STSong-Light,Italic",
            "/STSong-Light,BoldItalic"
        };

        /// <summary>
        /// One row per family: Registry, Ordering and Supplement for CIDSystemInfo, then a fourth
        /// string that BuildFontDictionary stores under Panose in the descriptor's Style
        /// dictionary.
        /// </summary>
        internal static string[][] CidSystemInfos = new string[][] 
        { 
            new string[] { "Adobe", "Japan1", "2", "" }, 
            new string[] { "Adobe", "Japan1", "2", "" }, 
            new string[] { "Adobe", "Japan1", "5", "" }, 
            new string[] { "Adobe", "Korea1", "1", "" }, 
            new string[] { "Adobe", "Korea1", "1", "" }, 
            new string[] { "Adobe", "CNS1", "0", "" }, 
            new string[] { "Adobe", "CNS1", "0", "" }, 
            new string[] { "Adobe", "GB1", "2", "" } 
        };

        /// <summary>
        /// CMap name used as the Type0 font's Encoding, one per family.
        /// </summary>
        internal static string[] Encodings = new string[] 
        {
            "/UniJIS-UCS2-H",
            "/UniJIS-UCS2-H",
            "/UniJIS-UTF16-H",
            "/UniKS-UCS2-H",
            "/UniKS-UCS2-H",
            "/UniCNS-UCS2-H",
            "/UniCNS-UCS2-H",
            "/UniGB-UCS2-H"
        };

        /// <summary>
        /// PDF W arrays kept as text. In the form "first last width" every CID in the range gets
        /// that width, so "1 95 500" gives CIDs 1 to 95 a width of 500. The form "7712 [ 500 ]"
        /// gives CID 7712 alone a width of 500.
        /// </summary>
        internal static string[] Widths = new string[] 
        {
            "[ 1 95 500 231 632 500 ]",
            "[ 1 95 500 231 632 500 ]",
            "[ 1 95 500 231 632 500 ]",
            "[ 1 95 500 8094 8190 500 ]",
            "[ 1 95 500 8094 8190 500 ]",
            "[ 1 95 500 13648 13742 500 ]",
            "[ 1 95 500 13648 13742 500 ]",
            "[ 1 95 500 814 939 500 7712 [ 500 ] 7716 [ 500 ] ]",
        };

        /// <summary>
        /// Descriptor Flags value per family.
        /// </summary>
        internal static int[] FontFlags = new int[] { 4, 6, 34, 4, 6, 4, 6, 6 };

        internal static string[] FontBoundingBoxes = new string[] 
        {
           "[-92 -250 1010 922]",
           "[-123 -257 1001 910]",
           "[-437 -340 1144 1317]",
           "[-6 -145 1003 880]",
           "[0 -148 1001 880]",
           "[-45 -250 1015 887]",
           "[-160 -249 1015 888]",
           "[-25 -254 1000 880]"
        };

        /// <summary>
        /// Per family, in the order BuildFontDictionary reads them: ItalicAngle, Ascent, Descent,
        /// Leading, CapHeight, XHeight, StemV, StemH, AvgWidth, MaxWidth, MissingWidth; for
        /// example, family 0 has Ascent 875 and CapHeight 718.
        /// </summary>
        internal static double[][] FontMetricValues = new double[][] 
        {
            new double[] { 0, 875, -125, 250, 718, 500, 93, 93, 689, 1000, 500 },
            new double[] { 0, 857, -143, 250, 718, 500, 93, 93, 702, 1000, 500 },
            new double[] { 0, 1317, -340, 250, 742, 501, 80, 0, 500, 1000, 500 },
            new double[] { 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[] { 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[] { 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[] { 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 },
            new double[] { 0, 880, -120, 250, 880, 616, 93, 93, 1000, 1000, 500 }
        };
        #endregion
    }

    #region "Main Class"
    class CjkStandardFont : PdfFont
    {
        /// <summary>
        /// Face index 0–31 into FontNames; divided by four, it selects the family row in every
        /// other table.
        /// </summary>
        private CjkFontFace _fontIndex;

        #region "Constructors"
        internal CjkStandardFont(PdfStandardFontFace fontFace, double size)
        {
            // The PdfStandardFontFace value is lowered by 100 to give the CjkFontFace index, so a
            // face value of 113 maps to index 13.
            int faceIndex = (int)fontFace;
            _fontIndex = (CjkFontFace)(faceIndex - 100);

            Size = size;

            // Built first because LoadFontMetrics reads the descriptor out of it.
            this.FontDictionary = BuildFontDictionary();
            LoadFontMetrics();
        }

        internal CjkStandardFont(CjkFontFace index, double size)
        {
            _fontIndex = index;
            Size = size;

            this.FontDictionary = BuildFontDictionary();
            LoadFontMetrics();
        }

        /// <summary>
        /// Wraps an existing dictionary; the metrics come from the descriptor of its first
        /// DescendantFonts entry.
        /// </summary>
        internal CjkStandardFont(PdfCosDictionary dictionary)
        {
            this.FontDictionary = dictionary;
            LoadFontMetrics();
        }
        #endregion

        #region "Properties"
        internal CjkFontFace FontFace
        {
            get { return _fontIndex; }
            set
            {
                // Rebuilds the dictionary only when the face actually changes; fontMetrics are not
                // reloaded here.
                if (value != _fontIndex)
                {
                    _fontIndex = value;
                    this.FontDictionary = BuildFontDictionary();
                }
            }
        }
        #endregion

        #region "Methods"

        public override double GetCharWidth(char charCode)
        {
            return GetStandardCharWidth(charCode);
        }

        /// <summary>
        /// Width in thousandths of the font size: 500 for codes below 256 and 1000 for the rest, so
        /// at size 12 "A" takes 6 and U+4E00 takes 12.
        /// </summary>
        internal double GetStandardCharWidth(char charCode)
        {
            if (charCode < 256)
            {
                return 500;
            }
            else
            {
                return 1000;
            }
        }

        /// <summary>
        /// Builds Type0, then DescendantFonts[0] (CIDFontType2), then FontDescriptor, taking
        /// FontName and BaseFont from the face and every other value from the family row. FontBBox
        /// and W are stored as raw text, and LoadFontMetrics parses the box back out of it.
        /// </summary>
        private PdfCosDictionaryContainer BuildFontDictionary()
        {
            int faceIndex = (int)_fontIndex;
            // Example: face 13 is "/HYGoThic-Medium,Bold", and 13 / 4 = 3 selects the Korea1 row,
            // "/UniKS-UCS2-H" and the Korea widths.
            int index = faceIndex / 4;

            PdfCosDictionary style = new PdfCosDictionary();
            style[PdfNames.Panose] = new PdfCosString(CjkStandardFontData.CidSystemInfos[index][3]);

            PdfCosDictionaryContainer descriptor = new PdfCosDictionaryContainer();
            descriptor[PdfNames.Type] = PdfNames.FontDescriptor;
            descriptor[PdfNames.FontName] = new PdfCosName(CjkStandardFontData.FontNames[faceIndex]);
            descriptor[PdfNames.Flags] = new PdfCosNumber(CjkStandardFontData.FontFlags[index]);
            descriptor[PdfNames.FontBBox] = new PdfCosRawString(CjkStandardFontData.FontBoundingBoxes[index]);
            descriptor[PdfNames.ItalicAngle] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][0]);
            descriptor[PdfNames.Ascent] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][1]);
            descriptor[PdfNames.Descent] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][2]);
            descriptor[PdfNames.Leading] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][3]);
            descriptor[PdfNames.CapHeight] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][4]);
            descriptor[PdfNames.XHeight] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][5]);
            descriptor[PdfNames.StemV] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][6]);
            descriptor[PdfNames.StemH] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][7]);
            descriptor[PdfNames.AvgWidth] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][8]);
            descriptor[PdfNames.MaxWidth] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][9]);
            descriptor[PdfNames.MissingWidth] = new PdfCosNumber(CjkStandardFontData.FontMetricValues[index][10]);
            descriptor[PdfNames.Style] = style;

            PdfCosDictionary systemInfo = new PdfCosDictionary();
            systemInfo[PdfNames.Registry] = new PdfCosString(CjkStandardFontData.CidSystemInfos[index][0]);
            systemInfo[PdfNames.Ordering] = new PdfCosString(CjkStandardFontData.CidSystemInfos[index][1]);
            systemInfo[PdfNames.Supplement] = new PdfCosRawString(CjkStandardFontData.CidSystemInfos[index][2]);

            PdfCosDictionaryContainer descendantFont = new PdfCosDictionaryContainer();
            descendantFont[PdfNames.Type] = PdfNames.Font;
            descendantFont[PdfNames.Subtype] = PdfNames.CIDFontType2;
            descendantFont[PdfNames.BaseFont] = new PdfCosName(CjkStandardFontData.FontNames[faceIndex]);
            descendantFont[PdfNames.CIDSystemInfo] = systemInfo;
            descendantFont[PdfNames.FontDescriptor] = descriptor;
            descendantFont[PdfNames.W] = new PdfCosRawString(CjkStandardFontData.Widths[index]);
            // Default width for CIDs that the W array does not list.
            descendantFont[PdfNames.DW] = new PdfCosNumber(1000);

            PdfCosDictionaryContainer font = new PdfCosDictionaryContainer()
            {
                [PdfNames.Type] = PdfNames.Font,
                [PdfNames.Subtype] = PdfNames.Type0,
                [PdfNames.Encoding] = new PdfCosName(CjkStandardFontData.Encodings[index]),
                [PdfNames.BaseFont] = new PdfCosName(CjkStandardFontData.FontNames[faceIndex]),
            };

            PdfCosArray descendantFontArray = new PdfCosArray();
            descendantFontArray.Add(descendantFont);

            font[PdfNames.DescendantFonts] = descendantFontArray;

            return font;
        }

        /// <summary>
        /// Turns the descriptor of the first descendant font into fontMetrics; any numeric key that
        /// is missing reads as 0.
        /// </summary>
        private void LoadFontMetrics()
        {
            PdfCosDictionary descriptor = ((FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0] as PdfCosDictionary)[PdfNames.FontDescriptor] as PdfCosDictionary;
            // GetString returns the name with its leading slash, which Substring(1) drops before
            // unescaping; a missing FontName falls back to "/".
            string fontName = PdfSyntaxHelper.UnescapeName(descriptor.GetString("/FontName", "/").Substring(1));

            PdfCosArray fontBBox = descriptor[PdfNames.FontBBox] as PdfCosArray;
            // FontBBox is an array in a dictionary read from a document but raw text in one built
            // by BuildFontDictionary, so both forms are accepted.
            if (fontBBox == null)
            {
                PdfCosRawString fontBBoxRaw = descriptor[PdfNames.FontBBox] as PdfCosRawString;
                if (fontBBoxRaw != null)
                {
                    // Splitting on spaces and brackets turns "[-92 -250 1010 922]" into four
                    // numbers; any other count leaves the box unset.
                    string[] arr = fontBBoxRaw.Value.Split(new char[] { ' ', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arr.Length == 4)
                    {
                        fontBBox = new PdfCosArray();
                        double value = 0;
                        for (int i = 0; i < arr.Length; ++i)
                        {
                            // A number that fails to parse is added as 0, since TryParse sets
                            // value to 0 on failure.
                            double.TryParse(arr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                            fontBBox.Add(new PdfCosNumber(value));
                        }
                    }
                }
            }

            // Without a usable box, 0 0 1000 1000 is assumed.
            if (fontBBox == null)
            {
                fontBBox = new PdfCosArray(new double[] { 0, 0, 1000, 1000 });
            }

            double ascent = descriptor.GetNumber("/Ascent", 0);
            double descent = descriptor.GetNumber("/Descent", 0);
            double leading = descriptor.GetNumber("/Leading", 0);
            double capHeight = descriptor.GetNumber("/CapHeight", 0);
            double xHeight = descriptor.GetNumber("/XHeight", 0);
            double stemV = descriptor.GetNumber("/StemV", 0);
            double stemH = descriptor.GetNumber("/StemH", 0);
            double avgWidth = descriptor.GetNumber("/AvgWidth", 0);
            double maxWidth = descriptor.GetNumber("/MaxWidth", 0);

            fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH,
                avgWidth, maxWidth, fontBBox.GetDoubleArray());
        }

        #endregion

        #region "PdfFont Members"
        internal override double CapHeight
        {
            get
            {
                int faceIndex = (int)_fontIndex;
                // The family's CapHeight scaled from 1000-unit space: at size 10, family 0's 718
                // gives 7.18.
                return this.Size * CjkStandardFontData.FontMetricValues[faceIndex / 4][4] / 1000;
            }
        }

        internal override double LineHeight
        {
            // One line per font size, with no extra leading.
            get { return this.Size; }
        }

        internal override bool IsSimpleFont
        {
            get { return false; }
        }


        /// <summary>
        /// Counts how many leading characters of text fit in width. Any character may end a line,
        /// so measuring stops at the first character that would overflow. A CR or LF ends the line
        /// early and is counted in the result.
        /// </summary>
        protected internal override int GetFittedTextLength(string text, double width,
            PdfStringLayoutOptions slo)
        {
            int len = text.Length;
            int ix = 0;
            int lastBreakableIndex = 0;
            int lastSpaceIndex = 0;
            int lastLineBreakIndex = -1;
            double x = 0;
            int retVal = 0;
            char[] lineSeparators = { ' ', '\r', '\n' };

            while (ix < len)
            {
                lastBreakableIndex = ix;
                if (text[ix] == ' ')
                {
                    lastSpaceIndex = ix;
                }

                if (text[ix] == '\r' || (text[ix] == '\n'))
                {
                    lastLineBreakIndex = ix;
                    break;
                }

                double cw = GetCharWidth(text[ix]) * this.Size / 1000.0;
                // Example: at size 10 each character below 256 is 5 wide; with width 12, "ABC"
                // fits A and B (x = 10) and stops at C (15 > 12), returning 2.
                if (x + cw > width)
                {
                    break;
                }
                x = x + cw;
                ix = ix + 1;
            }

            // A line break stopped the loop, and the break character is included, so "A\nB"
            // returns 2; with CR LF only the CR is included.
            if (lastLineBreakIndex == ix)
            {
                retVal = lastLineBreakIndex + 1;
            }
            else if ((lastBreakableIndex == ix) || (ix == len))
            {
                // Stopped by width or by the end of text, so ix characters fit; the result is 0
                // when even the first character is too wide, and 0 for empty text.
                retVal = ix;
            }
            else if (lastBreakableIndex == 0)
            {
                if (lastSpaceIndex == 0)
                {
                    int nextLineBreakIndex = text.IndexOfAny(lineSeparators, lastSpaceIndex);
                    if (nextLineBreakIndex == -1)
                    {
                        retVal = text.Length;
                    }
                    else
                    {
                        retVal = nextLineBreakIndex + 1;
                    }
                }
                else
                {
                    retVal = lastSpaceIndex + 1;
                }
            }
            else
            {
                retVal = lastBreakableIndex + 1;
            }

            return retVal;
        }

        /// <summary>
        /// Writes text as one hex string operand, each UTF-16 code unit as four hex digits with the
        /// high byte first: "A" gives "&lt;0041&gt;" and U+4E00 gives "&lt;4E00&gt;". The built
        /// text is ASCII only and is then turned into bytes.
        /// </summary>
        internal override byte[] EncodeStringOperand(string text, bool writeMappedBytesOnly)
        {
            StringBuilder sb = new StringBuilder("<");

            for (int i = 0; i < text.Length; ++i)
            {
                int code = text[i];
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (code >> 8) & 0xFF, code & 0xFF);
            }
            sb.Append(">");

            return SingleByteEncoding.Shared.Encode(sb.ToString());
        }

        /// <summary>
        /// Writes the hex string with a spacing number before each space's code, splitting it into
        /// "&lt;...&gt;-n&lt;...&gt;" pieces so the spaces take up the gap between the text's width
        /// and the target width.
        /// </summary>
        internal override byte[] EncodeJustifiedStringOperand(string text, double width, bool justified)
        {
            int ixspaces = 0;
            for (int i = 0; i < text.Length; ++i)
            {
                if (text[i] == ' ')
                { //- spaces
                    ++ixspaces;
                }
            }
            string xSpacing = "";
            // With no spaces there is nowhere to put the gap, so xSpacing stays empty and the
            // output matches EncodeStringOperand.
            if (ixspaces > 0)
            {
                // The gap is shared evenly by the spaces and expressed in thousandths of the font
                // size: width 100, text width 80, two spaces and size 10 give 1000 × 20 / 2 / 10 =
                // 1000, written ">-1000<".
                double dxSpacing = 1000.0 * (width - GetTextWidth(text)) / ixspaces / this.Size;
                xSpacing = String.Format(CultureInfo.InvariantCulture, ">-{0:0.######}<", dxSpacing);
            }
            StringBuilder sb = new StringBuilder("<");
            for (int i = 0; i < text.Length; ++i)
            {
                if (text[i] == ' ')
                { //- spaces
                    // The adjustment goes before the space's own code, closing the current hex
                    // string and opening a new one.
                    sb.Append(xSpacing);
                }
                int code = text[i];
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (code >> 8) & 0xFF, code & 0xFF);
            }
            sb.Append(">");

            return SingleByteEncoding.Shared.Encode(sb.ToString());
        }

        #endregion
    }
    #endregion
}
