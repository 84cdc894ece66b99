/*
 * Holds a font's metric values and builds them from PDF font dictionaries. Values are set only by
 * the constructors and read through properties. Subclasses override the virtual hooks for glyph
 * lookup, sidebearings and kerning. FromDictionaries follows one of three routes. Type3 fonts
 * scale their bounding box and widths by FontMatrix. Simple fonts use either the built-in standard
 * font tables or the FontDescriptor and Widths entries. Type0 fonts read the first descendant's
 * DW, W and W2 entries into a PdfFontMetricsProxy. Every route returns a subclass carrying widths,
 * and null when no route applies.
 */
using System;
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using System.Collections.Generic;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Metric values are fixed after construction; there are no setters.
    /// </summary>
    public class PdfFontMetrics
    {
        #region Public properties

        /// <summary>
        /// Gets font name.
        /// </summary>
        public string Name { get { return fontName; } }

        /// <summary>
        /// Gets the typographic ascent of the font.
        /// </summary>
        public double Ascent { get { return ascent; } }

        /// <summary>
        /// Gets the typographic descent of the font.
        /// </summary>
        public double Descent { get { return descent; } }

        /// <summary>
        /// Gets the typographic leading of the font.
        /// </summary>
        public double Leading { get { return leading; } }

        /// <summary>
        /// Gets the cap height of the font.
        /// </summary>
        public double CapHeight { get { return capHeight; } }

        /// <summary>
        /// Gets the x height of the font.
        /// </summary>
        public double XHeight { get { return xHeight; } }

        /// <summary>
        /// Gets the thickness, horizontal or vertical, of the dominant stems of glyphs in the font.
        /// </summary>
        public double StemV { get { return stemV; } }

        /// <summary>
        /// Gets the thickness, vertical or horizontal, of the dominant stems of glyphs in the font. 
        /// </summary>
        public double StemH { get { return stemH; } }

        /// <summary>
        /// Gets the average width of glyphs in the font.
        /// </summary>
        public double AverageWidth { get { return averageWidth; } }

        /// <summary>
        /// Gets the maximum width of glyphs in the font.
        /// </summary>
        public double MaxWidth { get { return maxWidth; } }

        /// <summary>
        /// Gets the bounding box of the font.
        /// </summary>
        public PdfStandardRectangle BoundingBox { get { return bbox; } }

        #endregion

        #region Internal properties

        /// <summary>
        /// The base class reports no kern table; subclasses that have one override this.
        /// </summary>
        internal virtual bool UseKernTable { get { return false; } }

        #endregion

        #region Internal fields

        /// <summary>
        /// These fields are assigned only in the constructors.
        /// </summary>
        private string fontName;
        private double ascent;
        private double descent;
        private double leading;
        private double capHeight;
        private double xHeight;
        private double stemV;
        private double stemH;
        private double averageWidth;
        private double maxWidth;
        private PdfStandardRectangle bbox;

        #endregion

        #region Construction

        /// <summary>
        /// bbox needs at least four elements, which are passed in order to PdfStandardRectangle.
        /// FromDictionaries passes new double[4], which gives an all-zero box.
        /// </summary>
        internal PdfFontMetrics(string fontName, double ascent, double descent, double leading, double capHeight, double xHeight, 
                                double stemV, double stemH, double averageWidth, double maxWidth, double[] bbox)
        {
            this.fontName = fontName;
            this.ascent = ascent;
            this.descent = descent;
            this.leading = leading;
            this.capHeight = capHeight;
            this.xHeight = xHeight;
            this.stemV = stemV;
            this.stemH = stemH;
            this.averageWidth = averageWidth;
            this.maxWidth = maxWidth;
            this.bbox = new PdfStandardRectangle(bbox[0], bbox[1], bbox[2], bbox[3]);
        }

        /// <summary>
        /// Copies only the base metric fields. Subclass data such as PdfSimpleFontMetrics.Widths is
        /// not carried over by this constructor.
        /// </summary>
        internal PdfFontMetrics(PdfFontMetrics fontMetrics)
        {
            this.fontName = fontMetrics.fontName;
            this.ascent = fontMetrics.ascent;
            this.descent = fontMetrics.descent;
            this.leading = fontMetrics.leading;
            this.capHeight = fontMetrics.capHeight;
            this.xHeight = fontMetrics.xHeight;
            this.stemV = fontMetrics.stemV;
            this.stemH = fontMetrics.stemH;
            this.averageWidth = fontMetrics.averageWidth;
            this.maxWidth = fontMetrics.maxWidth;
            this.bbox = fontMetrics.bbox;
        }

        #endregion

        #region Internal method
        /// <summary>
        /// Returns 0 for every code here; subclasses give the lookup.
        /// </summary>
        internal virtual int CharacterToGlyphIndex(int characterCode)
        {
            return 0;
        }
        /// <summary>
        /// No sidebearing data in the base class.
        /// </summary>
        internal virtual double[] GetSidebearings(int glyphIndex)
        {
            return null;
        }

        /// <summary>
        /// Builds metrics from fontDict, using encoding for standard-font width remapping and
        /// vertical detection. The result stays null when a simple font has no descriptor and an
        /// unknown name, or when the first descendant is not a dictionary.
        /// </summary>
        internal static PdfFontMetrics FromDictionaries(PdfCosDictionary fontDict, PdfEncoding encoding)
        {
            PdfFontMetrics result = null;
            string baseFontName = fontDict.GetKeyValueAsString(PdfNames.BaseFont, "");
            // The upper clamp for the W and W2 range forms.
            const int maxCid = 0xFFFF; //CIDs are two-byte codes (0000-FFFF)

            if (fontDict.GetKeyValueAsString(PdfNames.Subtype, "") == "/Type3")
            {
                // Type3 defaults; ascent and capHeight are replaced when FontBBox has four
                // numbers.
                double ascent = 750;
                double descent = 0;
                double capHeight = 750;
                double xScale = 1; //default values
                double yScale = 1;

                PdfCosArray fontMatrix = fontDict[PdfNames.FontMatrix] as PdfCosArray;
                if (fontMatrix != null)
                {
                    if (fontMatrix.Length == 6)
                    {
                        // Only elements 0 and 3 of a six-element FontMatrix are used, as the x and
                        // y scale.
                        xScale = fontMatrix.GetElementAsNumber(0);
                        yScale = fontMatrix.GetElementAsNumber(3);
                    }
                }

                PdfCosArray fontBBox = fontDict[PdfNames.FontBBox] as PdfCosArray;
                if (fontBBox != null)
                {
                    if (fontBBox.Length == 4)
                    {
                        double[] bbox = fontBBox.GetArray();
                        // Glyph space is converted to thousandths. Example: FontMatrix [0.001 0 0
                        // 0.001 0 0] and FontBBox [0 0 750 750] give |750 - 0| * 0.001 * 1000 =
                        // 750.
                        ascent = Math.Abs(bbox[3] - bbox[1]) * yScale * 1000; //ascent can't be smaller then hight of path
                        capHeight = ascent;
                    }
                }

                PdfSimpleFontMetrics proxyResult = new PdfSimpleFontMetrics(baseFontName, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[4]);

                proxyResult.Widths = new int[256];

                // Fallback widths when the dictionary has no Widths array.
                int[] stdwidths = StandardFontTables.Widths[8];

                PdfCosArray widths = fontDict[PdfNames.Widths] as PdfCosArray;
                if (widths != null)
                {
                    stdwidths = new int[widths.Length];
                    double[] dblwidths = widths.GetArray();
                    for (int widthIndex = 0; widthIndex < stdwidths.Length; widthIndex++)
                    {
                        // Adding 0.5 before the int cast rounds non-negative widths to the nearest
                        // integer: 600 * 0.001 * 1000 + 0.5 = 600.5, which becomes 600.
                        stdwidths[widthIndex] = (int)(dblwidths[widthIndex] * xScale * 1000 + 0.5);
                    }
                }

                int firstChar = fontDict.GetKeyValueAsInt(PdfNames.FirstChar, 0);
                int lastChar = fontDict.GetKeyValueAsInt(PdfNames.LastChar, 255);

                // Fills all 256 codes. Codes outside FirstChar..LastChar get 500. Codes inside
                // take stdwidths[i - FirstChar], and codes past its end repeat the last entry.
                // Example: FirstChar 32, LastChar 40 and three widths give codes 32 to 34 from the
                // array, 35 to 40 the third width, and everything else 500. An empty stdwidths
                // leaves in-range codes at 0.
                for (int i = 0; i < proxyResult.Widths.Length; i++)
                {
                    if ((i < firstChar) || (i > lastChar))
                    {
                        proxyResult.Widths[i] = 500;
                    }
                    else
                    {
                        if (stdwidths.Length != 0)
                        {
                            if ((i - firstChar) < stdwidths.Length)
                            {
                                proxyResult.Widths[i] = stdwidths[i - firstChar];
                            }
                            else
                            {
                                proxyResult.Widths[i] = stdwidths[stdwidths.Length - 1];
                            }
                        }
                    }
                }

                result = proxyResult;
            }
            else
            {
                PdfCosArray descendantFonts = (fontDict[PdfNames.DescendantFonts] as PdfCosArray);
                PdfCosDictionary fontDescriptor;
                if (descendantFonts == null)
                {
                    // Without DescendantFonts this is a simple font, and its FontDescriptor
                    // decides between the built-in tables and the dictionary's own values.
                    fontDescriptor = fontDict[PdfNames.FontDescriptor] as PdfCosDictionary;
                    if (fontDescriptor == null)
                    {
                        int standardFontIndex = Array.IndexOf(StandardFontTables.FontNames, baseFontName);
                        if (standardFontIndex == -1)
                        {
                            //some nonstandard names of standard fonts
                            switch (baseFontName)
                            {
                                case "/Arial": standardFontIndex = 0; break;
                                case "/TimesNewRoman": standardFontIndex = 4; break;
                                case "/CourierNew": standardFontIndex = 8; break;
                                case "/CourierNew,Bold": standardFontIndex = 9; break;
                            }
                        }

                        if (standardFontIndex != -1)
                        {
                            PdfSimpleFontMetrics proxyResult = new PdfSimpleFontMetrics(baseFontName, StandardFontTables.Ascents[standardFontIndex],
                                                                                                    StandardFontTables.Descents[standardFontIndex],
                                                                                                    0,
                                                                                                    StandardFontTables.CapHeights[standardFontIndex],
                                                                                                    StandardFontTables.XHeights[standardFontIndex],
                                                                                                    0,
                                                                                                    0,
                                                                                                    StandardFontTables.AverageWidths[standardFontIndex],
                                                                                                    0,
                                                                                                    StandardFontTables.BoundingBoxes[standardFontIndex]);
                            proxyResult.Widths = StandardFontTables.Widths[standardFontIndex];

                            // For the first eight tables, each code 0 to 255 is decoded through
                            // encoding and given its glyph's width when the first decoded
                            // character is listed. Widths then follow the font's own encoding;
                            // encoding must be non-null here.
                            if (standardFontIndex >= 0 && standardFontIndex < 8)
                            {
                                Dictionary<char, int> SFS_Dict = StandardFontTables.GetGlyphWidths(standardFontIndex);
                                for (int i = 0; i < 256; i++)
                                {
                                    char[] decoded = encoding.GetCharacters(i);
                                    if (decoded != null && decoded.Length != 0)
                                    {
                                        if (SFS_Dict.ContainsKey(decoded[0]))
                                        {
                                            proxyResult.Widths[i] = SFS_Dict[decoded[0]];
                                        }
                                    }
                                }
                            }

                            result = proxyResult;
                        }
                    }
                    else
                    {
                        // Descriptor values with defaults of 750, -250 and 750 when the keys are
                        // missing.
                        double ascent1 = fontDescriptor.GetValueAsDouble("/Ascent", 750);
                        double descent1 = fontDescriptor.GetValueAsDouble("/Descent", -250);
                        double capHeight1 = fontDescriptor.GetValueAsDouble("/CapHeight", 750);

                        PdfSimpleFontMetrics proxyResult = new PdfSimpleFontMetrics(baseFontName, ascent1, descent1, 0, capHeight1, 0, 0, 0, 0, 0, new double[4]);

                        proxyResult.Widths = new int[256];

                        int[] stdwidths = StandardFontTables.Widths[0];

                        PdfCosArray widths = fontDict[PdfNames.Widths] as PdfCosArray;
                        if (widths != null)
                        {
                            // Unlike the Type3 branch, these widths are taken without scaling,
                            // since the units already match.
                            stdwidths = widths.GetArray_i();
                        }

                        int firstChar = fontDict.GetKeyValueAsInt(PdfNames.FirstChar, 0);
                        int lastChar = fontDict.GetKeyValueAsInt(PdfNames.LastChar, 255);

                        // Same fill rule as the Type3 branch: 500 outside FirstChar..LastChar, and
                        // the last width repeated past the end of the array.
                        for (int i = 0; i < proxyResult.Widths.Length; i++)
                        {
                            if ((i < firstChar) || (i > lastChar))
                            {
                                proxyResult.Widths[i] = 500;
                            }
                            else
                            {
                                if (stdwidths.Length != 0)
                                {
                                    if ((i - firstChar) < stdwidths.Length)
                                    {
                                        proxyResult.Widths[i] = stdwidths[i - firstChar];
                                    }
                                    else
                                    {
                                        proxyResult.Widths[i] = stdwidths[stdwidths.Length - 1];
                                    }
                                }
                            }
                        }

                        result = proxyResult;
                    }
                }
                else
                {
                    // Only the first descendant is read, and fontDict now refers to it, so DW, W
                    // and W2 come from the descendant.
                    fontDict = descendantFonts[0] as PdfCosDictionary; //there is only one element
                    if (fontDict != null)
                    {
                        fontDescriptor = fontDict[PdfNames.FontDescriptor] as PdfCosDictionary;
                        double ascent = fontDescriptor.GetValueAsDouble("/Ascent", 750);
                        double descent = fontDescriptor.GetValueAsDouble("/Descent", -250);
                        double capHeight = fontDescriptor.GetValueAsDouble("/CapHeight", 750);
                        PdfFontMetricsProxy proxyResult = new PdfFontMetricsProxy(baseFontName, ascent, descent, 0, capHeight, 0, 0, 0, 0, 0, new double[4]);
                        // DW is the default CID width, 1000 when absent.
                        proxyResult.DW = fontDict.GetValueAsDouble("/DW", 1000);
                        proxyResult.Encoding = encoding;

                        PdfCosArray w = (fontDict[PdfNames.W] as PdfCosArray); //[ c [w1 w2 ...] c_first c_last w]

                        if (w != null)
                        {
                            // W holds two forms. "c [w1 w2 ...]" gives consecutive CIDs from c.
                            // "c_first c_last w" gives one width to a range. Example: [1 [500 600]
                            // 10 12 700] sets CID 1 = 500, CID 2 = 600 and CIDs 10 to 12 = 700. An
                            // element that is not a number at the loop position is skipped.
                            for (int i = 0; i < w.Length; i++)
                            {
                                PdfCosNumber pdfN = w[i] as PdfCosNumber;
                                if (pdfN != null)
                                {
                                    int cid = (int)pdfN.Value;
                                    if ((i + 1) < w.Length)
                                    {
                                        PdfCosArray pdfAC = w[i + 1] as PdfCosArray;
                                        if (pdfAC != null)
                                        {
                                            double[] widthCodes = pdfAC.GetArray();
                                            for (int widthIndex = 0; widthIndex < widthCodes.Length; widthIndex++)
                                            {
                                                proxyResult.Widths[cid + widthIndex] = widthCodes[widthIndex];
                                            }
                                            // Skips the nested array so that the loop's own
                                            // increment lands on the next entry.
                                            i++;
                                        }
                                        else
                                        {
                                            PdfCosNumber pdfC = w[i + 1] as PdfCosNumber;
                                            if (pdfC != null)
                                            {
                                                if ((i + 2) < w.Length)
                                                {
                                                    PdfCosNumber pdfW = w[i + 2] as PdfCosNumber;
                                                    if (pdfW != null)
                                                    {
                                                        int c_last = (int)pdfC.Value;
                                                        double width = pdfW.Value;
                                                        int firstCid = Math.Max(cid, 0);
                                                        // Range bounds are clamped to 0..0xFFFF before
                                                        // filling.
                                                        int lastCid = Math.Min(c_last, maxCid);
                                                        for (int index = firstCid; index <= lastCid; index++)
                                                        {
                                                            proxyResult.Widths[index] = width;
                                                        }
                                                        // Skips c_last and w; together with the loop
                                                        // increment this consumes all three elements.
                                                        i += 2;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // W2 holds vertical metrics as triples of w1y, vx and vy. The array form
                        // gives one triple per CID from c: [5 [-1000 500 880 -900 400 800]] sets
                        // CID 5 to {-1000, 500, 880} and CID 6 to {-900, 400, 800}. An incomplete
                        // trailing triple is ignored.
                        PdfCosArray w2 = (fontDict[PdfNames.W2] as PdfCosArray); //[ c [w1_1, v_x, v_y w1_2, ..., ...] c_first c_last w1_1, v_x, v_y ...]
                        if (w2 != null)
                        {
                            proxyResult.RY = new Dictionary<int, double[]>();
                            for (int i = 0; i < w2.Length; i++)
                            {
                                PdfCosNumber pdfN = w2[i] as PdfCosNumber;
                                if (pdfN != null)
                                {
                                    int cid = (int)pdfN.Value;
                                    if ((i + 1) < w2.Length)
                                    {
                                        PdfCosArray pdfAC = w2[i + 1] as PdfCosArray;
                                        if (pdfAC != null)
                                        {
                                            double[] widthCodes = pdfAC.GetArray();
                                            for (int widthIndex = 0; widthIndex + 2 < widthCodes.Length; widthIndex += 3)
                                            {
                                                proxyResult.RY[cid + widthIndex / 3] = new double[] { widthCodes[widthIndex], widthCodes[widthIndex + 1], widthCodes[widthIndex + 2] };
                                            }
                                            i++;
                                        }
                                        else
                                        {
                                            PdfCosNumber pdfC = w2[i + 1] as PdfCosNumber;
                                            // The range form needs five elements: c_first, c_last,
                                            // w1y, vx and vy.
                                            if ((pdfC != null) && ((i + 4) < w2.Length))
                                            {
                                                PdfCosNumber pdfW1 = w2[i + 2] as PdfCosNumber;
                                                PdfCosNumber vx = w2[i + 3] as PdfCosNumber;
                                                PdfCosNumber vy = w2[i + 4] as PdfCosNumber;
                                                if (pdfW1 != null && vx != null && vy != null)
                                                {
                                                    int c_last = (int)pdfC.Value;
                                                    double w1Y = pdfW1.Value;
                                                    double vX = vx.Value;
                                                    double vY = vy.Value;
                                                    int firstCid = Math.Max(cid, 0);
                                                    int lastCid = Math.Min(c_last, maxCid);
                                                    for (int index = firstCid; index <= lastCid; index++)
                                                    {
                                                        proxyResult.RY[index] = new double[] { w1Y, vX, vY };
                                                    }
                                                }

                                                // Once c_last and four more elements exist, all five
                                                // are consumed, even when one of the last three is
                                                // not a number and nothing was stored.
                                                i += 4;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else //fail safe
                        {
                            // Without W2, a vertical encoding still gets an empty RY dictionary.
                            if (encoding.IsVertical)
                            {
                                proxyResult.RY = new Dictionary<int, double[]>();
                            }
                        }

                        result = proxyResult;
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
