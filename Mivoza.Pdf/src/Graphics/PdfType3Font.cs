/*
 * Builds a Type 3 font whose glyphs are small content streams, either drawn by the caller through
 * a glyph's Graphics or generated from a TrueType/OpenType font. Construction fills the font
 * dictionary with a 0–255 code range, zeroed widths, an identity matrix and a Differences encoding
 * that names each code by two hex digits. The glyph collection stores each glyph stream in
 * CharProcs under that same name, which links code, encoding and drawing. Generating a glyph
 * records its width, draws color layers, a color bitmap, an SVG document or the plain outline,
 * closes the stream and adds it to the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents PDF Type 3 font.
    /// </summary>
    public class PdfType3Font : PdfFont
    {
        /// <summary>
        /// This is set only by the TrueType constructor; glyph generation reads outlines, metrics
        /// and color tables from it.
        /// </summary>
        private PdfTrueTypeFont trueTypeFont;
        /// <summary>
        /// The collection caches the CharProcs dictionary, so it is created only after that entry
        /// exists.
        /// </summary>
        private PdfType3GlyphCollection glyphCollection;

        /// <summary>
        /// Creates PDF type 3 font instance.
        /// </summary>
        public PdfType3Font()
            : this("Unknown")
        {
        }

        /// <summary>
        /// Creates PDF type 3 font instance.
        /// </summary>
        /// <param name="name">Font name.</param>
        public PdfType3Font(string name)
        {
            // A whitespace-only name falls back to "Unknown"; the name becomes a PDF name by
            // prefixing "/".
            if (string.IsNullOrEmpty(name.Trim()))
            {
                name = "Unknown";
            }

            FontDictionary = new PdfCosDictionaryContainer();
            FontDictionary[PdfNames.Name] = new PdfCosName("/" + name);
            FontDictionary[PdfNames.Type] = PdfNames.Font;
            FontDictionary[PdfNames.Subtype] = PdfNames.Type3;
            // Codes 0–255 with 256 zero widths. A width's index is the code minus FirstChar, so
            // code 65 uses entry 65 while FirstChar is 0.
            FontDictionary[PdfNames.FirstChar] = new PdfCosNumber(0);
            FontDictionary[PdfNames.LastChar] = new PdfCosNumber(255);
            FontDictionary[PdfNames.Widths] = new PdfCosArray(new double[256]);
            FontBBox = new PdfStandardRectangle(0, 0, 0, 0);
            FontMatrix = new PdfMatrix(1, 0, 0, 1, 0, 0);
            // The encoding must exist before any glyph is added, because glyph lookup goes code →
            // Differences name → CharProcs entry.
            FontDictionary[PdfNames.Encoding] = CreateEncodingDictionary();
            FontDictionary[PdfNames.CharProcs] = new PdfCosDictionaryContainer();
            glyphCollection = new PdfType3GlyphCollection(this);
        }

        /// <summary>
        /// Creates PDF type 3 font instance.
        /// </summary>
        /// <param name="font"><see cref="PdfTrueTypeFont"/> from which type 3 glyphs will be created.</param>
        public PdfType3Font(PdfTrueTypeFont font)
            : this("Unknown")
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }

            trueTypeFont = font;
            // This replaces the "/Unknown" name set by the chained constructor with the source
            // font's own Name object.
            FontDictionary[PdfNames.Name] = font.FontDictionary[PdfNames.Name];
            // A simple font holds FontDescriptor directly. A composite font keeps it in its first
            // DescendantFonts entry, so that entry is tried next.
            PdfCosDictionary fontDescriptorDictionary = font.FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptorDictionary == null)
            {
                PdfCosArray descendantFonts = font.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
                if (descendantFonts != null)
                {
                    PdfCosDictionary descendantFont = descendantFonts[0] as PdfCosDictionary;
                    if (descendantFont != null)
                    {
                        fontDescriptorDictionary = descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary;
                    }
                }
            }

            // Without a descriptor, the all-zero bbox from the chained constructor stays in place.
            if (fontDescriptorDictionary != null)
            {
                FontDictionary[PdfNames.FontBBox] = fontDescriptorDictionary[PdfNames.FontBBox];
            }

            // A 0.001 scale makes 1000 glyph-space units equal one text-space unit, so glyph
            // coordinates and widths are given in thousandths.
            FontMatrix = new PdfMatrix(0.001, 0, 0, 0.001, 0, 0);
        }

        internal PdfTrueTypeFont TrueTypeFont
        {
            get
            {
                return trueTypeFont;
            }
        }

        /// <summary>
        /// Gets collection of glyphs.
        /// </summary>
        public PdfType3GlyphCollection Glyphs
        {
            get
            {
                return glyphCollection;
            }
        }

        /// <summary>
        /// Gets or sets code of first character in the font.
        /// </summary>
        public byte FirstChar
        {
            get
            {
                // A missing entry reads as 0; the value is truncated to a byte.
                return (byte)FontDictionary.GetInt(PdfNames.FirstChar, 0);
            }

            set
            {
                FontDictionary[PdfNames.FirstChar] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets code of last character in the font.
        /// </summary>
        public byte LastChar
        {
            get
            {
                // A missing entry reads as 255.
                return (byte)FontDictionary.GetInt(PdfNames.LastChar, 255);
            }

            set
            {
                FontDictionary[PdfNames.LastChar] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets character widths. Values are 0 for all characters.
        /// Widths are specified in glyph space units by multiplying each value with the <see cref="PdfType3Font.FontMatrix">font matrix</see>.
        /// </summary>
        public double[] Widths
        {
            get
            {
                double[] widths = null;
                // This returns null when the Widths entry is missing or is not an array.
                PdfCosArray widthsArray = FontDictionary[PdfNames.Widths] as PdfCosArray;
                if (widthsArray != null)
                {
                    widths = widthsArray.GetDoubleArray();
                }

                return widths;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Widths");
                }

                // The array replaces the whole entry and its length is not checked against the
                // code range. GetCharWidth and glyph generation bound-check the index, so codes
                // past its end get width 0.
                FontDictionary[PdfNames.Widths] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets bounding box of the font.
        /// </summary>
        public PdfStandardRectangle FontBBox
        {
            get
            {
                PdfStandardRectangle pdfRect = null;
                PdfCosArray bbox = FontDictionary[PdfNames.FontBBox] as PdfCosArray;
                if (bbox != null)
                {
                    // Fewer than four numbers yields null rather than a partial rectangle.
                    if (bbox.Length >= 4)
                    {
                        pdfRect = new PdfStandardRectangle(bbox);
                    }
                }

                return pdfRect;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FontBBox");
                }

                // The rectangle's own array is stored in the dictionary.
                FontDictionary[PdfNames.FontBBox] = value.CosArray;
            }
        }

        /// <summary>
        /// Gets or sets font matrix used for mapping glyph space to text space.
        /// </summary>
        public PdfMatrix FontMatrix
        {
            get
            {
                PdfMatrix matrix = null;
                PdfCosArray matrixArray = FontDictionary[PdfNames.FontMatrix] as PdfCosArray;
                if (matrixArray != null)
                {
                    // Fewer than six numbers yields null.
                    if (matrixArray.Length >= 6)
                    {
                        matrix = new PdfMatrix(matrixArray.GetDoubleArray());
                    }
                }

                return matrix;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FontMatrix");
                }

                // Stored in PDF matrix order [a b c d e f], which is M11 M12 M21 M22 TX TY.
                FontDictionary[PdfNames.FontMatrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
            }
        }

        /// <summary>
        /// Differences [0 /00 /01 ... /ff] gives code i the name made of its two lowercase hex
        /// digits: 65 gives /41 and 10 gives /0a. These are the same keys the glyph collection
        /// writes into CharProcs.
        /// </summary>
        private PdfCosDictionaryContainer CreateEncodingDictionary()
        {
            PdfCosDictionaryContainer encodingDictionary = new PdfCosDictionaryContainer();
            encodingDictionary[PdfNames.Type] = PdfNames.Encoding;
            PdfCosArray differences = new PdfCosArray();
            differences.Add(new PdfCosNumber(0));
            for (int i = 0; i < 256; i++)
            {
                // "x02" formats as lowercase hex padded to two digits.
                string charName = i.ToString("x02");
                differences.Add(new PdfCosName("/" + charName));
            }

            encodingDictionary[PdfNames.Differences] = differences;
            return encodingDictionary;
        }

        internal PdfCosStream CreateToUnicodeStream()
        {
            Dictionary<int, int[]> charCodesMap = new Dictionary<int, int[]>();
            for (int i = 0; i < glyphCollection.Count; i++)
            {
                // Each glyph code maps to a single code point. If two glyphs share a code, the
                // later one in the collection wins.
                charCodesMap[glyphCollection[i].GlyphCode] = new int[] { glyphCollection[i].UnicodeCodePoint };
            }

            return PdfFont.CreateToUnicodeCMap(charCodesMap);
        }

        internal override bool IsSimpleFont
        {
            get
            {
                // Codes are one byte each, 0–255.
                return true;
            }
        }

        internal override double CapHeight
        {
            get
            {
                // Both heights are simply the font size; glyph metrics are not consulted.
                return Size;
            }
        }

        internal override double LineHeight
        {
            get
            {
                return Size;
            }
        }

        internal override byte[] EncodeStringOperand(string text, bool orientationEnabled)
        {
            // The escaped text becomes a PDF literal string. Each character is encoded to one
            // byte, and that byte is the code looked up through Differences.
            text = "(" + EscapeString(text) + ")";
            return SingleByteEncoding.Shared.Encode(text);
        }

        /// <summary>
        /// Gets character width.
        /// </summary>
        /// <param name="charCode">Character code.</param>
        /// <returns>Character width in points.</returns>
        public override double GetCharWidth(char charCode)
        {
            double charWidth = 0;
            // The cast keeps only the low 8 bits of the char, so U+0141 gives 0x41 and the same
            // width as 'A'.
            int glyphIndex = (byte)charCode - FirstChar;
            // Codes below FirstChar, above LastChar or beyond the Widths array fall through with
            // width 0.
            if (glyphIndex >= 0 && (byte)charCode <= LastChar)
            {
                double[] widths = Widths;
                if (glyphIndex < widths.Length)
                {
                    charWidth = widths[glyphIndex];
                }
            }

            PdfPoint scaleFactor = FontMatrix.GetScaleFactor();
            // If the matrix's X scale factor is 0.001, a stored width of 600 gives 600 × 0.001 ×
            // 1000 = 600; with an identity matrix, 0.6 gives 600.
            return charWidth * scaleFactor.X * 1000;
        }

        /// <summary>
        /// Sets font resource to embed all characters in this font to the generated PDF documents.
        /// This operation will increase resulting document size.
        /// </summary>
        public void EnableTextCopy()
        {
            // The map reflects only the glyphs present now, so glyphs added later need another
            // call.
            PdfCosStream stream = CreateToUnicodeStream();
            FontDictionary[PdfNames.ToUnicode] = stream;
        }

        /// <summary>
        /// Creates PdfType3Glyph from specified TrueType font glyph.
        /// By default colored glyphs are used.
        /// Any opacity information is lost and glyph fill is set to black color.
        /// </summary>
        /// <param name="characterCode">Character code to use for new type 3 glyph. If another type 3 glyph with same character code was created the previous one will be overriden.</param>
        /// <param name="codePoint">Unicode code point to get glyph from.</param>
        public void CreateGlyphFromUnicodeCodePoint(byte characterCode, int codePoint)
        {
            // Colored rendering is the default here.
            CreateGlyphFromUnicodeCodePoint(characterCode, codePoint, true);
        }

        /// <summary>
        /// Creates PdfType3Glyph from specified TrueType font glyph.
        /// </summary>
        /// <param name="characterCode">Character code to use for new type 3 glyph. If another type 3 glyph with same character code was created the previous one will be overriden.</param>
        /// <param name="codePoint">Unicode code point to get glyph from.</param>
        /// <param name="coloredGlyph">Specifies whether the colored version of the glyph should be used or a colorless.</param>
        public void CreateGlyphFromUnicodeCodePoint(byte characterCode, int codePoint, bool coloredGlyph)
        {
            // The lookup uses the font's feature settings. A result of -1 means no glyph: nothing
            // is added, the widths are untouched and no exception is thrown.
            int glyphIndex = trueTypeFont.Font.GetGlyphIndexForCodePoint(codePoint, trueTypeFont.Features);
            if (glyphIndex != -1)
            {
                double width = trueTypeFont.GetGlyphWidth(glyphIndex);
                int glyphIndexInFont = characterCode - FirstChar;
                if (glyphIndexInFont >= 0 && characterCode <= LastChar)
                {
                    PdfCosArray widthsArray = FontDictionary[PdfNames.Widths] as PdfCosArray;
                    // If Widths is too short for this code, the width is not stored but the glyph
                    // is still created.
                    if (glyphIndexInFont < widthsArray.Length)
                    {
                        widthsArray[glyphIndexInFont] = new PdfCosNumber(width);
                    }
                }

                // The glyph is sized by the advance width and the whole font's bbox. A colored
                // glyph starts with d0 and keeps its own colors. A colorless glyph starts with d1,
                // whose color operators PDF ignores, so the text color applies.
                PdfType3Glyph glyph = new PdfType3Glyph(characterCode, codePoint, new PdfSize(width, 0), trueTypeFont.Metrics.BoundingBox, coloredGlyph);
                // This stays false unless a color branch draws something; the plain outline is
                // then used.
                bool handled = false;
                if (coloredGlyph)
                {
                    // 'COLR' and 'CPAL' tables.
                    if (trueTypeFont.Font.Tables.ContainsKey(0x434F4C52) &&
                        trueTypeFont.Font.Tables.ContainsKey(0x4350414C))
                    {
                        ColorPaletteTable colorPalettes = trueTypeFont.Font.Tables[0x4350414C] as ColorPaletteTable;
                        OtfColrTable colorLayers = trueTypeFont.Font.Tables[0x434F4C52] as OtfColrTable;
                        ColrBaseGlyphRecord glyphLayers;
                        // A glyph with no base record here falls back to its outline.
                        if (colorLayers.BaseGlyphRecords.TryGetValue((ushort)glyphIndex, out glyphLayers))
                        {
                            // This flips the y axis so upward-growing outline coordinates are
                            // drawn upright in the glyph's graphics.
                            glyph.Graphics.ScaleTransform(1, -1);
                            for (int i = 0; i < glyphLayers.LayerCount; i++)
                            {
                                // A glyph's layers are a contiguous run starting at
                                // FirstLayerIndex, drawn in order so later layers lie on top.
                                ColrLayerRecord layer = colorLayers.LayerRecords[i + glyphLayers.FirstLayerIndex];
                                PdfPath layerPath = trueTypeFont.Font.GetGlyphPath(layer.GlyphId);
                                if (layerPath != null)
                                {
                                    // A palette index past the color records falls back to 0xFF,
                                    // which gives opaque black.
                                    uint color = layer.PaletteIndex < colorPalettes.ColorRecords.Length ? colorPalettes.ColorRecords[layer.PaletteIndex] : 0xFF;
                                    // Alpha is the lowest byte: 0x11223380 gives 0x80 = 128 and a
                                    // FillAlpha of about 0.502.
                                    int alpha = (int)color & 0xFF;
                                    if (alpha != 0xFF)
                                    {
                                        // Save graphics state only if color alpha value is different from 255.
                                        glyph.Graphics.SaveGraphicsState();
                                        PdfExtendedGraphicState graphicState = new PdfExtendedGraphicState();
                                        graphicState.FillAlpha = alpha / 255.0;
                                        glyph.Graphics.SetExtendedGraphicState(graphicState);
                                    }

                                    // The three higher bytes, from bit 8 upward, are passed to
                                    // PdfRgbColor in that order: 0x11223380 gives 0x33, 0x22,
                                    // 0x11.
                                    glyph.Graphics.DrawPath(new PdfBrush(new PdfRgbColor((byte)(color >> 8), (byte)(color >> 16), (byte)(color >> 24))), layerPath);
                                    if (alpha != 0xFF)
                                    {
                                        // Restoring here keeps this layer's alpha from applying to
                                        // the following layers.
                                        glyph.Graphics.RestoreGraphicsState();
                                    }

                                    handled = true;
                                }
                            }
                        }
                    }
                    // 'CBLC' and 'CBDT' tables.
                    else if (trueTypeFont.Font.Tables.ContainsKey(0x43424C43) &&
                        trueTypeFont.Font.Tables.ContainsKey(0x43424454))
                    {
                        OtfCblcTable colorBitmaps = trueTypeFont.Font.Tables[0x43424C43] as OtfCblcTable;
                        OtfCbdtTable bitmapGlyph = trueTypeFont.Font.Tables[0x43424454] as OtfCbdtTable;
                        uint bitmapIndex;
                        ushort bitmapGlyphIndex;
                        // This finds where the glyph's bitmap lies within the CBDT data, as a
                        // strike index and a glyph index.
                        colorBitmaps.GetGlyphLocation((ushort)glyphIndex, out bitmapIndex, out bitmapGlyphIndex);
                        SmallGlyphMetrics memory;
                        OtfBigGlyphMetrics openTypeCommandStream;
                        // Metrics come back through either "memory" or "openTypeCommandStream".
                        // The first non-null one is used, "memory" being checked first.
                        byte[] fDataArrayBytes = bitmapGlyph.GetGlyphData(bitmapIndex, bitmapGlyphIndex, out memory, out openTypeCommandStream);
                        // Null data leaves handled false, so the outline is drawn instead.
                        if (fDataArrayBytes != null)
                        {
                            double glyphSize = 0;
                            double bitmapWidth = 0;
                            double bitmapHeight = 0;
                            double bearingX = 0;
                            double bearingY = 0;
                            if (memory != null)
                            {
                                glyphSize = memory.Advance;
                                bitmapWidth = memory.Width;
                                bitmapHeight = memory.Height;
                                bearingX = memory.BearingX;
                                bearingY = memory.BearingY;
                            }
                            else if (openTypeCommandStream != null)
                            {
                                glyphSize = openTypeCommandStream.HoriAdvance;
                                bitmapWidth = openTypeCommandStream.Width;
                                bitmapHeight = openTypeCommandStream.Height;
                                bearingX = openTypeCommandStream.HoriBearingX;
                                bearingY = openTypeCommandStream.HoriBearingY;
                            }

                            // The bitmap bytes are read as a PNG image.
                            PdfPngImage image = new PdfPngImage(new MemoryStream(fDataArrayBytes));
                            // A single Resources dictionary is created on the font and shared by
                            // every bitmap glyph's stream.
                            PdfCosDictionary resources = FontDictionary[PdfNames.Resources] as PdfCosDictionary;
                            if (resources == null)
                            {
                                resources = new PdfCosDictionary();
                                FontDictionary[PdfNames.Resources] = resources;
                            }

                            glyph.ContentStreamContainer[PdfNames.Resources] = resources;
                            // With no bitmap metrics, the image is drawn as a width × width square
                            // at y = -width.
                            if (bitmapWidth == 0)
                            {
                                glyph.Graphics.DrawImage(image, 0, -width, width, width);
                            }
                            else
                            {
                                // Pixel metrics are scaled by width / advance. For width 1000,
                                // advance 100, a 100×80 bitmap, bearingX 5 and bearingY 60: x =
                                // 50, imageW = 1000, imageH = 800, y = 800 × 60 / 80 = 600, so the
                                // image is drawn at (50, -600).
                                double x = width * bearingX / glyphSize;
                                double imageW = width * bitmapWidth / glyphSize;
                                double imageH = imageW * bitmapHeight / bitmapWidth;
                                double y = imageH * bearingY / bitmapHeight;
                                glyph.Graphics.DrawImage(image, x, -y, imageW, imageH);
                            }

                            handled = true;
                        }
                    }
                    // 'SVG ' table.
                    else if (trueTypeFont.Font.Tables.ContainsKey(0x53564720))
                    {
                        // The SVG table returns the glyph's document, or null when it has none.
                        byte[] svgGlyph = (trueTypeFont.Font.Tables[0x53564720] as OtfSvgTable).GetSvgDocument((ushort)glyphIndex);
                        if (svgGlyph != null)
                        {
                            glyph.Graphics.ScaleTransform(1, -1);
                            PdfSvgDrawing svgDrawing = new PdfSvgDrawing(new MemoryStream(svgGlyph));
                            // The glyph index is passed to Render along with the document.
                            svgDrawing.Render(glyphIndex);
                            // The position is rewound so WriteTo copies the whole rendered
                            // content. It is appended after the d0/d1 line already in the glyph
                            // stream.
                            svgDrawing.Graphics.CosContentStream.InternalStream.Position = 0;
                            svgDrawing.Graphics.CosContentStream.InternalStream.WriteTo(glyph.Graphics.CosContentStream.InternalStream);
                            handled = true;
                        }
                    }
                }

                if (!handled)
                {
                    PdfPath path = trueTypeFont.Font.GetGlyphPath(glyphIndex);
                    if (path != null)
                    {
                        glyph.Graphics.ScaleTransform(1, -1);
                        // The default brush fills the outline; for a colorless glyph the d1 rule
                        // means the text color is used.
                        glyph.Graphics.DrawPath(new PdfBrush(), path);
                    }
                }

                // The stream is closed before Add. Add writes it into CharProcs under "/xx",
                // replacing any glyph stream with the same code, while the list keeps both
                // entries.
                glyph.Graphics.CompressAndClose();
                glyphCollection.Add(glyph);
            }
        }
    }
}
