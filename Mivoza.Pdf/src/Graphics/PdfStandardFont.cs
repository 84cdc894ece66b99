/*
 * Provides a text font either through one of the built-in faces, whose widths, cap heights and
 * metrics come from static tables indexed by face number, or through a CjkStandardFont when the
 * face number is 100 or more. The private coreFont field decides which path each width, metric and
 * encoding call takes: null means the tables, non-null means delegation. CreateFontDictionary sets
 * coreFont, the encoding and the font dictionary together and then refreshes metrics, so changing
 * FontFace, Bold or Italic replaces the whole font description at once. Bold and Italic are not
 * kept as separate state; they are read from the face and written by switching the face.
 */
using System;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// A document font backed either by one of the fourteen built-in faces (face number below 100)
    /// using static tables, or by a CjkStandardFont for higher face numbers, to which widths,
    /// metrics and encoding are delegated.
    /// </summary>
    public class PdfStandardFont : PdfFont
    {


        /// <summary>
        /// Non-null only after CreateFontDictionary has run for a face number of 100 or more; each
        /// width, metric and encoding member tests it to choose the delegated path.
        /// </summary>
        private CjkStandardFont coreFont;

        /// <summary>
        /// The current face; Bold and Italic are derived from it, and its int value is the row used
        /// in every StandardFontTables lookup.
        /// </summary>
        private PdfStandardFontFace index;

        /// <summary>
        /// Wraps an existing font dictionary. The /BaseFont name is compared with the fourteen
        /// built-in names, and a missing or unmatched name leaves index at its default value.
        /// coreFont is not set here, so this instance uses the static tables until FontFace is
        /// changed.
        /// </summary>
        internal PdfStandardFont(PdfCosDictionary handler)
        {
            FontDictionary = handler;
            string fontFace = handler.GetString("/BaseFont", null);
            if (fontFace == "/Helvetica") index = PdfStandardFontFace.Helvetica;
            else if (fontFace == "/Helvetica-Bold") index = PdfStandardFontFace.HelveticaBold;
            else if (fontFace == "/Helvetica-Oblique") index = PdfStandardFontFace.HelveticaItalic;
            else if (fontFace == "/Helvetica-BoldOblique") index = PdfStandardFontFace.HelveticaBoldItalic;
            else if (fontFace == "/Times-Roman") index = PdfStandardFontFace.TimesRoman;
            else if (fontFace == "/Times-Bold") index = PdfStandardFontFace.TimesRomanBold;
            else if (fontFace == "/Times-Italic") index = PdfStandardFontFace.TimesRomanItalic;
            else if (fontFace == "/Times-BoldItalic") index = PdfStandardFontFace.TimesRomanBoldItalic;
            else if (fontFace == "/Courier") index = PdfStandardFontFace.Courier;
            else if (fontFace == "/Courier-Bold") index = PdfStandardFontFace.CourierBold;
            else if (fontFace == "/Courier-Oblique") index = PdfStandardFontFace.CourierItalic;
            else if (fontFace == "/Courier-BoldOblique") index = PdfStandardFontFace.CourierBoldItalic;
            else if (fontFace == "/Symbol") index = PdfStandardFontFace.Symbol;
            else if (fontFace == "/ZapfDingbats") index = PdfStandardFontFace.ZapfDingbats;
            // Metrics are built directly because this constructor keeps the dictionary it was
            // given instead of calling CreateFontDictionary.
            UpdateMetrics();
        }


        /// <summary>
        /// Defaults to Helvetica at size 10.
        /// </summary>
        public PdfStandardFont() : this(PdfStandardFontFace.Helvetica, 10)
        {
        }

        public PdfStandardFont(PdfStandardFontFace fontFace, double size)
        {
            // Size is set before CreateFontDictionary because a CjkStandardFont is built with
            // the current Size.
            Size = size;
            // index must be set before CreateFontDictionary, which reads it to choose between the
            // tables and CjkStandardFont.
            index = fontFace;
            Underline = false;
            Strikethrough = false;
            FontDictionary = CreateFontDictionary();
        }

        /// <summary>
        /// Copies face, size and style from another font, but builds its own dictionary through
        /// CreateFontDictionary instead of reusing the source's.
        /// </summary>
        public PdfStandardFont(PdfStandardFont font)
        {
            Size = font.Size;
            index = font.FontFace;
            // Because index already holds the source face, these setters find the face already
            // matching and only update the base flags.
            Italic = font.Italic;
            Bold = font.Bold;
            Underline = font.Underline;
            Strikethrough = font.Strikethrough;
            FontDictionary = CreateFontDictionary();
        }

        public PdfStandardFontFace FontFace
        {
            get { return index; }
            set
            {
                // Only a real change rebuilds the dictionary, encoding and metrics; assigning the
                // same face does nothing.
                if (index != value)
                {
                    index = value;
                    FontDictionary = CreateFontDictionary();
                }
            }
        }

        public override bool Bold
        {
            get
            {
                // Starts as true, so any face not listed, including face numbers of 100 or more,
                // reports bold.
                bool bold = true;
                switch (index)
                {
                    case PdfStandardFontFace.Helvetica:
                    case PdfStandardFontFace.HelveticaItalic:
                    case PdfStandardFontFace.TimesRoman:
                    case PdfStandardFontFace.TimesRomanItalic:
                    case PdfStandardFontFace.Courier:
                    case PdfStandardFontFace.CourierItalic:
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        bold = false;
                        break;
                }
                return bold;
            }
            set
            {
                // The base flag is stored, but the getter above ignores it and answers from the
                // face.
                base.Bold = value;
                // Each built-in family switches to its bold or regular twin while keeping the
                // slant; for example HelveticaItalic with value true becomes HelveticaBoldItalic,
                // and HelveticaBold with value false becomes Helvetica.
                PdfStandardFontFace fontFace = index;
                switch (index)
                {
                    case PdfStandardFontFace.Helvetica:
                        if (value) fontFace = PdfStandardFontFace.HelveticaBold;
                        break;
                    case PdfStandardFontFace.HelveticaBold:
                        if (!value) fontFace = PdfStandardFontFace.Helvetica;
                        break;
                    case PdfStandardFontFace.HelveticaItalic:
                        if (value) fontFace = PdfStandardFontFace.HelveticaBoldItalic;
                        break;
                    case PdfStandardFontFace.HelveticaBoldItalic:
                        if (!value) fontFace = PdfStandardFontFace.HelveticaItalic;
                        break;
                    case PdfStandardFontFace.Courier:
                        if (value) fontFace = PdfStandardFontFace.CourierBold;
                        break;
                    case PdfStandardFontFace.CourierBold:
                        if (!value) fontFace = PdfStandardFontFace.Courier;
                        break;
                    case PdfStandardFontFace.CourierItalic:
                        if (value) fontFace = PdfStandardFontFace.CourierBoldItalic;
                        break;
                    case PdfStandardFontFace.CourierBoldItalic:
                        if (!value) fontFace = PdfStandardFontFace.CourierItalic;
                        break;
                    case PdfStandardFontFace.TimesRoman:
                        if (value) fontFace = PdfStandardFontFace.TimesRomanBold;
                        break;
                    case PdfStandardFontFace.TimesRomanBold:
                        if (!value) fontFace = PdfStandardFontFace.TimesRoman;
                        break;
                    case PdfStandardFontFace.TimesRomanItalic:
                        if (value) fontFace = PdfStandardFontFace.TimesRomanBoldItalic;
                        break;
                    case PdfStandardFontFace.TimesRomanBoldItalic:
                        if (!value) fontFace = PdfStandardFontFace.TimesRomanItalic;
                        break;

                    // These faces have no bold twin, so the face stays unchanged and the getter
                    // keeps reporting false.
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        fontFace = index;
                        break;
                }

                // Going through the FontFace setter rebuilds the dictionary, encoding and metrics
                // for the new face.
                if (fontFace != index)
                {
                    FontFace = fontFace;
                }
            }
        }

        public override bool Italic
        {
            get
            {
                // Starts as true, so unlisted faces, including face numbers of 100 or more, report
                // italic.
                bool italic = true;
                switch (index)
                {
                    case PdfStandardFontFace.Helvetica:
                    case PdfStandardFontFace.HelveticaBold:
                    case PdfStandardFontFace.TimesRoman:
                    case PdfStandardFontFace.TimesRomanBold:
                    case PdfStandardFontFace.Courier:
                    case PdfStandardFontFace.CourierBold:
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        italic = false;
                        break;
                }
                return italic;
            }
            set
            {
                base.Italic = value;
                // Mirrors the Bold setter: the weight is kept and only the slant changes, so
                // TimesRomanBold with value true becomes TimesRomanBoldItalic.
                PdfStandardFontFace fontFace = index;
                switch (index)
                {
                    case PdfStandardFontFace.Helvetica:
                        if (value) fontFace = PdfStandardFontFace.HelveticaItalic;
                        break;
                    case PdfStandardFontFace.HelveticaBold:
                        if (value) fontFace = PdfStandardFontFace.HelveticaBoldItalic;
                        break;
                    case PdfStandardFontFace.HelveticaItalic:
                        if (!value) fontFace = PdfStandardFontFace.Helvetica;
                        break;
                    case PdfStandardFontFace.HelveticaBoldItalic:
                        if (!value) fontFace = PdfStandardFontFace.HelveticaBold;
                        break;
                    case PdfStandardFontFace.Courier:
                        if (value) fontFace = PdfStandardFontFace.CourierItalic;
                        break;
                    case PdfStandardFontFace.CourierBold:
                        if (value) fontFace = PdfStandardFontFace.CourierBoldItalic;
                        break;
                    case PdfStandardFontFace.CourierItalic:
                        if (!value) fontFace = PdfStandardFontFace.Courier;
                        break;
                    case PdfStandardFontFace.CourierBoldItalic:
                        if (!value) fontFace = PdfStandardFontFace.CourierBold;
                        break;
                    case PdfStandardFontFace.TimesRoman:
                        if (value) fontFace = PdfStandardFontFace.TimesRomanItalic;
                        break;
                    case PdfStandardFontFace.TimesRomanBold:
                        if (value) fontFace = PdfStandardFontFace.TimesRomanBoldItalic;
                        break;
                    case PdfStandardFontFace.TimesRomanItalic:
                        if (!value) fontFace = PdfStandardFontFace.TimesRoman;
                        break;
                    case PdfStandardFontFace.TimesRomanBoldItalic:
                        if (!value) fontFace = PdfStandardFontFace.TimesRomanBold;
                        break;

                    // No italic twin exists for these faces, so setting Italic leaves the face as
                    // it is.
                    case PdfStandardFontFace.Symbol:
                    case PdfStandardFontFace.ZapfDingbats:
                        fontFace = index;
                        break;
                }

                if (fontFace != index)
                {
                    FontFace = fontFace;
                }
            }
        }

        public override double GetCharWidth(char charCode)
        {
            if (coreFont == null)
            {
                // The character is encoded with the shared single-byte encoding and its first byte
                // is the column in this face's width row, so widths are looked up by single-byte
                // code rather than by Unicode value.
                byte[] symbol = SingleByteEncoding.Shared.Encode(charCode.ToString());
                return StandardFontTables.Widths[(int)index][symbol[0]];
            }
            else
            {
                // Delegated widths come from the CjkStandardFont itself.
                return coreFont.GetStandardCharWidth(charCode);
            }
        }

        internal override double CapHeight
        {
            get
            {
                if (coreFont == null)
                {
                    // Table values are per 1000 units of font size: a table value of 700 at Size
                    // 10 gives 7.
                    return Size * StandardFontTables.CapHeights[(int)index] / 1000;
                }
                else
                {
                    return coreFont.CapHeight;
                }
            }
        }

        internal override double LineHeight
        {
            get
            {
                if (coreFont == null)
                {
                    // Built-in faces use the font size itself as the line height.
                    return Size;
                }
                else
                {
                    return coreFont.LineHeight;
                }
            }
        }

        internal override bool IsSimpleFont
        {
            get
            {
                if (coreFont == null)
                {
                    // Built-in faces are always reported as simple fonts.
                    return true;
                }
                else
                {
                    return coreFont.IsSimpleFont;
                }
            }
        }

        private PdfCosDictionaryContainer CreateFontDictionary()
        {
            PdfCosDictionaryContainer fontDictionary = null;
            // Face numbers below 100 index the static tables; 100 and above select
            // CjkStandardFont.
            int fontFace = (int)index;

            //standard font
            if (fontFace < 100)
            {
                coreFont = null;
                fontDictionary = new PdfCosDictionaryContainer();
                fontDictionary[PdfNames.Type] = PdfNames.Font;
                fontDictionary[PdfNames.Subtype] = PdfNames.Type1;
                // Only face numbers 0 to 11 get a WinAnsiEncoding entry; faces 12 to 99 are
                // written without an Encoding entry.
                if (fontFace < 12) fontDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
                fontDictionary[PdfNames.BaseFont] = new PdfCosName(StandardFontTables.FontNames[fontFace]);
                // A new SingleByteEncoding is stored for this font, while GetCharWidth and
                // EncodeStringOperand use SingleByteEncoding.Shared.
                encoding = new SingleByteEncoding();
            }
            else
            {
                // Face numbers of 100 and above are handed to CjkStandardFont, which supplies
                // the dictionary, metrics and encoding; coreFont being non-null is what routes
                // every width and metric call to it.
                coreFont = new CjkStandardFont(index, Size);
                fontDictionary = coreFont.FontDictionary as PdfCosDictionaryContainer;
                // IdentityEncoding replaces the single-byte encoding on the delegated path.
                encoding = new IdentityEncoding(false);
            }

            // Metrics are refreshed only after coreFont is assigned, since UpdateMetrics branches
            // on it.
            UpdateMetrics();

            return fontDictionary;
        }

        /// <summary>
        /// Rebuilds fontMetrics from the static table row for built-in faces, or takes the
        /// CjkStandardFont's metrics otherwise; coreFont and index must already be current.
        /// </summary>
        private void UpdateMetrics()
        {
            if (coreFont == null)
            {
                int fontFace = (int)index;
                // The first character of the table font name is dropped to form the metrics name.
                string fontName = StandardFontTables.FontNames[fontFace].Substring(1);
                double[] fontWidths = StandardFontTables.BoundingBoxes[fontFace];
                double fontAscent = StandardFontTables.Ascents[fontFace];
                double fontDescent = StandardFontTables.Descents[fontFace];
                double fontStemV = StandardFontTables.XHeights[fontFace];
                double fontMissingWidthTable = StandardFontTables.CapHeights[fontFace];
                double fontAverageWidth = 0;
                double fontMaxWidth = 0;
                double fontCharSet = 0;
                double fontCapHeight = StandardFontTables.AverageWidths[fontFace];
                double fontXHeight = 0;
                // Values with no table on this path are passed as zero.
                fontMetrics = new PdfFontMetrics(fontName, fontAscent, fontDescent, fontAverageWidth, fontMissingWidthTable, fontStemV, fontMaxWidth, fontCharSet, fontCapHeight, fontXHeight, fontWidths);
            }
            else
            {
                // The delegated font's metrics object is used as is.
                fontMetrics = coreFont.Metrics;
            }
        }

        /// <summary>
        /// Turns text into the bytes of a string operand, using a single-byte literal for built-in
        /// faces or the CjkStandardFont's form otherwise.
        /// </summary>
        internal override byte[] EncodeStringOperand(string text, bool writeMappedBytesOnly)
        {
            if (coreFont == null)
            {
                // Built-in faces write text as a parenthesized string literal; EscapeString
                // prepares the text before the parentheses are added, and the result is then
                // encoded to bytes.
                text = '(' + EscapeString(text) + ')';
                // The parentheses are encoded together with the escaped text, so the returned
                // bytes form the complete operand.
                return SingleByteEncoding.Shared.Encode(text);
            }
            else
            {
                // writeMappedBytesOnly is only used by the CjkStandardFont path; built-in faces
                // ignore it.
                return coreFont.EncodeStringOperand(text, writeMappedBytesOnly);
            }
        }
    }
}
