/*
 * Builds RenderFont objects from PDF font dictionaries for simple fonts, Type0 composite fonts
 * (through their first descendant CIDFont) and Type3 fonts. Each path first picks a font program
 * through LoadFontProgram or the standard-font loader, then builds the code-to-glyph mapping and
 * reads widths. Simple and Type3 fonts get a 256-entry encoding built from the Encoding entry and
 * the program's cmap, while CID fonts get a CMap and an optional CIDToGIDMap. Substituted programs
 * are cached in the PdfFontSubstitution's Loaded table and shared by later fonts with the same
 * key. The simple, Type0 and CID loaders return null when a required entry or program is missing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Services;
using System.IO;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// All members are static. The only state that outlives a call is the substitution cache passed
    /// in and the descendant dictionary that LoadType0Font may rewrite.
    /// </summary>
    internal class FontLoader
    {

        #region Internal Methods

        /// <summary>
        /// The order of steps is fixed: pick a program, build the encoding, then read widths. With
        /// a FontDescriptor the program comes from LoadFontProgram and its fallbacks. Without one,
        /// only the standard-font loader is tried, and that path has no Courier fallback.
        /// </summary>
        internal static RenderFont LoadSimpleFont(PdfCosDictionary fontDictionary, PdfFontSubstitution fontSubstitution)
        {
            //name of substituted font
            string baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");
            // Names keep their leading slash, and every comparison in this class relies on that,
            // for example "/Type1" or "/ZapfDingbats".
            string subType = fontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
            // A name Encoding, or none at all, counts as implicit here. Only an Encoding
            // dictionary turns implicit encoding off for a standard font.
            bool useImplicitEncoding = !(fontDictionary[PdfNames.Encoding] is PdfCosDictionary);

            RenderFont database = new RenderFont();

            //if font is an embedded font
            PdfCosDictionary fontDescriptor = fontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptor != null)
            {
                LoadFontProgram(database, fontDescriptor, baseFont, subType, false, fontSubstitution);
            }
            //if font is a some standard mapped font
            else
            {
                if (baseFont == "/ZapfDingbats")
                {
                    //this font always has built-in encoding, use it whatever encoding is supplied.
                    useImplicitEncoding = true;
                }

                LoadStandardFont(database, baseFont, false, useImplicitEncoding);
            }

            //mapping fails?
            if (database.Program.Program == null)
            {
                // This is reached when neither the chosen program nor any fallback produced a
                // parsed program.
                return null;
            }

            // BuildEncoding has to run before ReadWidths. Without a Widths array, ReadWidths looks
            // up standard widths through the EncodingVector that BuildEncoding stores on the font
            // program.
            BuildEncoding(database, fontDictionary);

            ReadWidths(database, fontDictionary);

            return database;
        }

        /// <summary>
        /// Only the first DescendantFonts element is used, and only when it is a dictionary with
        /// subtype CIDFontType0 or CIDFontType2. Anything else yields null.
        /// </summary>
        internal static RenderFont LoadType0Font(PdfCosDictionary fontDictionary, PdfFontSubstitution fontSubstitution)
        {
            PdfCosArray descendantFonts = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
            if (descendantFonts == null || descendantFonts.Length == 0)
            {
                return null;
            }

            PdfCosDictionary DescendantFont = descendantFonts[0] as PdfCosDictionary;
            if (DescendantFont == null)
            {
                return null;
            }

            //embedded type0 font
            string subType = DescendantFont.GetKeyValueAsString(PdfNames.Subtype, "");
            if (subType != "/CIDFontType0")
            {
                if (subType != "/CIDFontType2")
                {
                    return null;
                }
            }

            PdfCosObject encoding = fontDictionary[PdfNames.Encoding];
            PdfCosStream toUnicode = fontDictionary[PdfNames.ToUnicode] as PdfCosStream;
            string baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");
            string descendantBaseFont = DescendantFont.GetKeyValueAsString(PdfNames.BaseFont, "");
            // This writes into the document's own descendant dictionary, so the change outlives
            // this call. CreateCidFont then reads this BaseFont, which makes the Type0 name the
            // key for substitution lookups.
            if (baseFont != descendantBaseFont)
            {
                //use top font font nama as basis for descendant font name, please pay attantion to encoding map
                DescendantFont[PdfNames.BaseFont] = new PdfCosName(baseFont);
            }

            // The raw Encoding object (a name, a stream or null) goes through unchanged.
            // CreateCidFont decides how to turn it into a CMap.
            return CreateCidFont(DescendantFont, encoding, toUnicode, fontSubstitution);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Descriptor metrics are copied first, then exactly one program source is taken in this
        /// order: the forced default, a forced mapping for baseFont, the embedded FontFile,
        /// FontFile2 or FontFile3 stream, a plain mapping for baseFont, the "/Default" mapping, a
        /// standard font (only for non-CID, non-TrueType fonts), and finally a system font. A
        /// non-CID font still without a program gets Courier.
        /// </summary>
        private static void LoadFontProgram(RenderFont font, PdfCosDictionary fontDescriptor, string baseFont, string subType, bool isCidFont, PdfFontSubstitution fontSubstitution)
        {
            string fontName = baseFont;

            // FontName is used only for loading. Substitution keys below are always built from
            // baseFont, even when it is empty.
            if (fontName == "")
            {
                fontName = fontDescriptor.GetKeyValueAsString(PdfNames.FontName, "");
            }

            // The number is truncated to int. BuildEncoding later tests its value-4 bit as the
            // symbolic flag, unless LoadStandardFont replaces Flags.
            font.Flags = (int)fontDescriptor.GetKeyValueAsNumber(PdfNames.Flags, 0);
            font.ItalicAngle = fontDescriptor.GetKeyValueAsNumber(PdfNames.ItalicAngle, 0);
            font.Ascent = fontDescriptor.GetKeyValueAsNumber(PdfNames.Ascent, 0);
            font.Descent = fontDescriptor.GetKeyValueAsNumber(PdfNames.Descent, 0);
            font.CapHeight = fontDescriptor.GetKeyValueAsNumber(PdfNames.CapHeight, 0);
            font.XHeight = fontDescriptor.GetKeyValueAsNumber(PdfNames.XHeight, 0);
            font.MissingWidth = fontDescriptor.GetKeyValueAsNumber(PdfNames.MissingWidth, 0);

            PdfCosStream fontFile = fontDescriptor[PdfNames.FontFile] as PdfCosStream;
            PdfCosStream fontFile2 = fontDescriptor[PdfNames.FontFile2] as PdfCosStream;
            PdfCosStream fontFile3 = fontDescriptor[PdfNames.FontFile3] as PdfCosStream;
            // When more than one stream is present, FontFile wins over FontFile2, and FontFile2
            // wins over FontFile3.
            PdfCosStream fontFileAny = fontFile != null ? fontFile : (fontFile2 != null ? fontFile2 : fontFile3);
            // This is provisional, because every substitution branch below resets IsEmbedded to
            // false.
            font.IsEmbedded = (fontFileAny != null);

            // Forced substitution is checked before the embedded program, so it replaces even
            // embedded fonts. The first font loaded for a key is cached in Loaded. Later fonts
            // with the same key share its AllocateDockingPane and do not load again.
            if (fontSubstitution != null && fontSubstitution.Mappings.ContainsKey("/Default;forcesubstitution"))
            {
                if (!fontSubstitution.Loaded.ContainsKey("/Default;forcesubstitution"))
                {
                    // The overload that takes a Stream is passed isEmbedded false, so a
                    // substituted program is never treated as embedded.
                    LoadEmbeddedFont(font, fontName, subType, fontSubstitution.Mappings["/Default;forcesubstitution"], false, isCidFont);
                    fontSubstitution.Loaded["/Default;forcesubstitution"] = font;
                }

                // The program of the RenderFont stored first under this key is reused, so later
                // fonts share its program without parsing the stream again.
                font.Program = fontSubstitution.Loaded["/Default;forcesubstitution"].Program;
                // Marking the font as not embedded makes BuildEncoding treat it like a
                // non-embedded font, for example by defaulting to StandardEncoding when there is
                // no base encoding.
                font.IsEmbedded = false;
            }
            else if (fontSubstitution != null && fontSubstitution.Mappings.ContainsKey(baseFont + ";forcesubstitution"))
            {
                // The key is the font name plus a suffix, so "/Arial" is looked up as
                // "/Arial;forcesubstitution".
                if (!fontSubstitution.Loaded.ContainsKey(baseFont + ";forcesubstitution"))
                {
                    LoadEmbeddedFont(font, fontName, subType, fontSubstitution.Mappings[baseFont + ";forcesubstitution"], false, isCidFont);
                    fontSubstitution.Loaded[baseFont + ";forcesubstitution"] = font;
                }

                font.Program = fontSubstitution.Loaded[baseFont + ";forcesubstitution"].Program;
                font.IsEmbedded = false;
            }
            else if (fontFileAny != null)
            {
                // An embedded program always wins over the plain mappings below, which are only
                // consulted when the font has no font file.
                LoadEmbeddedFont(font, fontName, subType, fontFileAny, isCidFont);
            }
            else
            {
                if (fontSubstitution != null && fontSubstitution.Mappings.ContainsKey(baseFont))
                {
                    if (!fontSubstitution.Loaded.ContainsKey(baseFont))
                    {
                        LoadEmbeddedFont(font, fontName, subType, fontSubstitution.Mappings[baseFont], false, isCidFont);
                        fontSubstitution.Loaded[baseFont] = font;
                    }

                    font.Program = fontSubstitution.Loaded[baseFont].Program;
                    font.IsEmbedded = false;
                }
                else if (fontSubstitution != null && fontSubstitution.Mappings.ContainsKey("/Default"))
                {
                    if (!fontSubstitution.Loaded.ContainsKey("/Default"))
                    {
                        LoadEmbeddedFont(font, fontName, subType, fontSubstitution.Mappings["/Default"], false, isCidFont);
                        fontSubstitution.Loaded["/Default"] = font;
                    }

                    font.Program = fontSubstitution.Loaded["/Default"].Program;
                    font.IsEmbedded = false;
                }
                else if (!isCidFont && StandardFontProgram.IsStandardFont(fontName) && subType != "/TrueType")
                {
                    LoadStandardFont(font, baseFont, true, false);
                }
                else
                {
                    LoadSystemFont(font, baseFont, subType, true, isCidFont);
                }
            }

            // This also covers a substitution or embedded stream that failed to parse. CID fonts
            // get no fallback, so CreateCidFont returns null for them.
            if (font.Program == null || font.Program.Program == null)
            {
                //make courier new substitution for non embedded fonts than can't be mapped or substituted
                if (!isCidFont)
                {
                    LoadStandardFont(font, "/CourierNew", false, false);
                }
            }
        }

        /// <summary>
        /// The program is created by name only, with a null stream and an empty subtype. When it
        /// exists, its own descriptor flags replace the Flags read from the PDF descriptor, and
        /// that changes the symbolic test in BuildEncoding.
        /// </summary>
        static private void LoadStandardFont(RenderFont font, string baseFont, bool isMapped, bool useImplicitEncoding)
        {
            font.IsEmbedded = false;
            font.Program = FontProgramEntry.Create(null, "", baseFont, 0, true, false, useImplicitEncoding);

            if (font.Program.Program != null)
            {
                font.Flags = font.Program.Program.DescriptorFlags;
            }
        }

        /// <summary>
        /// The program is looked up by baseFont and subtype with no stream. IsEmbedded is always
        /// false on this path.
        /// </summary>
        private static void LoadSystemFont(RenderFont font, string baseFont, string subType, bool fromFile, bool isCidFont)
        {
            font.IsEmbedded = false;

            //try load from file
            font.Program = FontProgramEntry.Create(null, subType, baseFont, 0, true, isCidFont, false);
        }

        private static bool LoadEmbeddedFont(RenderFont font, string fontName, string subType, PdfCosStream fontFile, bool isCidFont)
        {
            // The font file stream's own Subtype entry, when present, overrides the subtype passed
            // in from the font dictionary.
            subType = fontFile.GetKeyValueAsString(PdfNames.Subtype, subType);

            Stream fontAsStream = fontFile.DecodedStream;

            return LoadEmbeddedFont(font, fontName, subType, fontAsStream, true, isCidFont);
        }

        private static bool LoadEmbeddedFont(RenderFont font, string fontName, string subType, Stream fontStream, bool isEmbedded, bool isCidFont)
        {
            // The position is restored after parsing so the same stream object can be parsed again
            // from the same place. A substitution stream in Mappings may be reached by several
            // keys.
            long position = fontStream.Position;

            font.IsEmbedded = isEmbedded;
            font.Program = FontProgramEntry.Create(fontStream, subType, fontName, 0, true, isCidFont, false);

            //restore input stream
            fontStream.Position = position;

            // Callers ignore this result and test Program.Program afterwards instead.
            return font.Program != null;
        }

        /// <summary>
        /// This works in four phases. It picks a cmap subtable, builds a 256-entry glyph-name
        /// vector from the Encoding entry, maps each code 0 to 255 to a glyph id according to the
        /// mapping type, then names unnamed codes that have glyphs. The results are
        /// font.CodeToGlyph, a one-byte identity CodeCMap and fontProgram.EncodingVector, which
        /// ReadWidths may use next.
        /// </summary>
        private static void BuildEncoding(RenderFont font, PdfCosDictionary fontDictionary)
        {
            //related to font program
            FontProgram fontProgram = font.Program.Program;

            #region Encoding section

            int code = 0;

            //Adobe symbol font hack
            bool isSymbolic = (font.Flags & 4) == 4;

            //initially set encoding to built-in, if any
            OtfEncodingRecordTable encoding = null;
            // The first cmap record is the default. The loop below replaces it with a preferred
            // record when one is present.
            if (fontProgram.CmapRecords != null)
            {
                if (fontProgram.CmapRecords.Length != 0)
                {
                    encoding = fontProgram.CmapRecords[0];
                }
            }

            GlyphMapping encodingType = fontProgram.GlyphLookup;
            if (fontProgram.CmapRecords != null)
            {
                // The loop does not stop at a match, so the last matching record in the table
                // wins. For example, records (1,0) followed by (3,1) select (3,1) in the default
                // mapping case.
                for (code = 0; code < fontProgram.CmapRecords.Length; code++)
                {
                    OtfEncodingRecordTable record = fontProgram.CmapRecords[code];

                    if (encodingType == GlyphMapping.GlyphName)
                    {
                        // For glyph-name programs, only a platform 7 record or a (3,1) record is
                        // taken.
                        if (record.PlatformID == 7)
                        {
                            encoding = record;
                            continue;
                        }
                        else if (record.PlatformID == 3)
                        {
                            if (record.EncodingID == 1)
                            {
                                encoding = record;
                                continue;
                            }
                        }
                    }
                    else if (encodingType == default(GlyphMapping))
                    {
                        // For programs whose lookup is the default GlyphMapping value, a (1,0) or
                        // (3,1) record is taken. A (3,0) record counts only when the font is
                        // flagged symbolic.
                        if (record.PlatformID == 1)
                        {
                            if (record.EncodingID == 0 /*Roman*/)
                            {
                                encoding = record;
                                continue;
                            }
                        }

                        if (record.PlatformID == 3
                            && record.EncodingID == 1 /*Unicode BMP (UCS-2)*/)
                        {
                            encoding = record;
                        }
                        else if (isSymbolic)
                        {
                            if (record.PlatformID == 3)
                            {
                                if (record.EncodingID == 0 /*Symbol*/)
                                {
                                    encoding = record;
                                    continue;
                                }
                            }
                        }
                    }
                }
            }

            // If nothing was found, the program's existing CmapRecord is left as it was.
            if (encoding != null)
            {
                fontProgram.CmapRecord = encoding;
            }

            // This starts as the running code in the Differences walk and is later reused as an
            // index into the MacRoman name table.
            int typeOfEncodingArray = 0;
            // encodingArray holds a glyph id per code, and encodingVector holds a glyph name per
            // code, where null means no name.
            ushort[] encodingArray = new ushort[256];
            string[] encodingVector = new string[256];

            PdfCosName encodingName = fontDictionary[PdfNames.Encoding] as PdfCosName;
            if (encodingName != null)
            {
                // A named Encoding replaces the vector outright and takes no Differences.
                encodingVector = SimpleFontEncodings.CopyGlyphNames(encodingName.Value);
            }
            else
            {
                PdfCosDictionary encoding2 = fontDictionary[PdfNames.Encoding] as PdfCosDictionary;
                if (encoding2 != null)
                {
                    //have base encoding?
                    PdfCosName baseEncoding = encoding2[PdfNames.BaseEncoding] as PdfCosName;
                    if (baseEncoding != null)
                    {
                        encodingVector = SimpleFontEncodings.CopyGlyphNames(baseEncoding.Value);
                    }
                    else
                    {
                        // An encoding dictionary without BaseEncoding starts from StandardEncoding
                        // only for non-embedded, non-symbolic fonts. Otherwise the vector starts
                        // all null, so only the Differences entries are named.
                        if (!font.IsEmbedded && !isSymbolic)
                        {
                            //create standard encoding if no explicite base encoding is defined and font is not embedded truetype
                            encodingVector = SimpleFontEncodings.CopyGlyphNames("/StandardEncoding");
                        }
                    }

                    //change/add differences
                    PdfCosArray pdfCosArray = encoding2[PdfNames.Differences] as PdfCosArray;
                    if (pdfCosArray != null)
                    {
                        // A number sets the current code, and each following name fills that code
                        // and then moves to the next one. For example, [32 /space /exclam 65 /A]
                        // names 32 space, 33 exclam and 65 A. The leading slash is stripped. A
                        // bare "/" or a code outside 0 to 255 is skipped without advancing.
                        for (code = 0; code < pdfCosArray.Length; code++)
                        {
                            PdfCosNumber entry = pdfCosArray[code] as PdfCosNumber;
                            if (entry != null)
                            {
                                typeOfEncodingArray = (int)entry.Value;
                            }

                            PdfCosName name = pdfCosArray[code] as PdfCosName;
                            if (name != null && typeOfEncodingArray >= 0 && typeOfEncodingArray < encodingVector.Length)
                            {
                                if (name.Value.Length > 1)
                                {
                                    encodingVector[typeOfEncodingArray++] = name.Value.Substring(1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //create implicit encoding, for symbols and zapf dingbats
                    //this hack solves reading symbols in implicit way
                    if (font.IsEmbedded && font.Program.Program.GlyphLookup == GlyphMapping.GlyphName)
                    {
                        // An embedded font of type previousAddress with no Encoding entry keeps
                        // its own EncodingVector as the vector. This code assumes the program is a
                        // Type1FontProgram.
                        encodingVector = (font.Program.Program as Type1FontProgram).EncodingVector;
                    }
                    else if (!font.IsEmbedded && !isSymbolic)
                    {
                        // With no Encoding entry, a non-embedded non-symbolic font uses
                        // StandardEncoding. If none of these branches applies, the vector stays
                        // all null.
                        encodingVector = SimpleFontEncodings.CopyGlyphNames("/StandardEncoding");
                    }
                    else if (font.Program.Program.FontName == "Symbol")
                    {
                        // Here the program's FontName is compared without a leading slash, unlike
                        // the PDF names elsewhere in this class.
                        encodingVector = SimpleFontEncodings.CopyGlyphNames("/Symbol");
                    }
                    else if (font.Program.Program.FontName == "ZapfDingbats")
                    {
                        encodingVector = SimpleFontEncodings.CopyGlyphNames("/ZapfDingbats");
                    }
                }
            }

            // The vector is stored on the program now and stored again at the end, after unnamed
            // codes have been filled in.
            fontProgram.EncodingVector = encodingVector;

            for (code = 0; code < 256; code++)
            {
                // As a first guess, every code is sent through the chosen cmap. The name-based
                // loops below overwrite only the codes that have a name.
                encodingArray[code] = (ushort)fontProgram.GetGlyphThroughCmap(code);
            }

            string subType = fontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
            // The font dictionary's Subtype overrides the program's own lookup kind. Any other
            // subtype, such as "/Type3", keeps the program's GlyphLookup.
            switch (subType)
            {
                case "/Type1":
                case "/MMType1":
                    {
                        encodingType = GlyphMapping.GlyphName;

                        if (fontProgram is OpenTypeFontProgram)
                        {
                            encodingType = (fontProgram as OpenTypeFontProgram).Mapping;
                        }

                        if (fontProgram is TrueTypeFontProgram)
                        {
                            encodingType = GlyphMapping.Cmap;
                        }

                        break;
                    }

                case "/TrueType":
                    {
                        if (fontProgram is StandardFontProgram || fontProgram is CffFontProgram)
                        {
                            encodingType = GlyphMapping.GlyphName;
                        }
                        else if (fontProgram is OpenTypeFontProgram)
                        {
                            encodingType = (fontProgram as OpenTypeFontProgram).Mapping;
                        }
                        else
                        {
                            encodingType = GlyphMapping.Cmap;
                        }

                        break;
                    }

                case "/CIDFontType0":
                    {
                        encodingType = GlyphMapping.GlyphName;
                        break;
                    }

                case "/CIDFontType2":
                    {
                        encodingType = GlyphMapping.Cmap;
                        break;
                    }
            }

            // In glyph-name mode each named code is looked up by name, and unnamed codes keep the
            // cmap guess from above.
            if (encodingType == GlyphMapping.GlyphName)
            {
                //remapping font
                for (code = 0; code < 256; code++)
                {
                    if (encodingVector[code] != null)
                    {
                        encodingArray[code] = (ushort)fontProgram.GetGlyphForName(encodingVector[code]);
                    }
                }
            }
            else if (encodingType == default(GlyphMapping))
            {
                // For a Microsoft cmap the name goes through the Adobe glyph list to a Unicode
                // code point, then through the cmap. For example, "A" becomes 0x41 and then its
                // glyph. Unknown names map to glyph 0.
                if (!isSymbolic && fontProgram.CmapRecord != null && fontProgram.CmapRecord.PlatformID == 3 /*microsoft*/)
                {
                    for (code = 0; code < 256; code++)
                    {
                        if (encodingVector[code] != null)
                        {
                            //use Mircosoft recommended table
                            int codePoint = PdfAdobeGlyphList.LookupGlyphCode(encodingVector[code]);
                            if (codePoint == 0)
                            {
                                encodingArray[code] = 0; //notdef
                            }
                            else
                            {
                                encodingArray[code] = (ushort)fontProgram.GetGlyphThroughCmap(codePoint);
                            }
                        }
                    }
                }
                else if (!isSymbolic && fontProgram.CmapRecord != null && fontProgram.CmapRecord.PlatformID == 1 /*mac*/)
                {
                    // For a Mac cmap the name's position in the MacRoman name table is used as the
                    // code. When that position is 0, or the name is missing (-1), a lookup by name
                    // is used instead.
                    for (code = 0; code < 256; code++)
                    {
                        if (encodingVector[code] != null)
                        {
                            typeOfEncodingArray = Array.IndexOf(SimpleFontEncodings.MacRomanGlyphNames, encodingVector[code]);
                            if (typeOfEncodingArray <= 0)
                            {
                                encodingArray[code] = (ushort)fontProgram.GetGlyphForName(encodingVector[code]);
                            }
                            else
                            {
                                encodingArray[code] = (ushort)fontProgram.GetGlyphThroughCmap(typeOfEncodingArray);
                            }
                        }
                    }
                }
                else if (fontProgram.CmapRecord == null || fontProgram.CmapRecord.Encoding != PdfFontEncoding.SymbolicTrueType)
                {
                    //create symbol encoding
                    for (code = 0; code < 256; code++)
                    {
                        if (encodingVector[code] != null)
                        {
                            encodingArray[code] = (ushort)fontProgram.GetGlyphForName(encodingVector[code]);
                            // When the name lookup yields glyph 0, the raw byte code is sent
                            // through the cmap instead.
                            if (encodingArray[code] == 0)
                            {
                                //if name not found at symbol encoding, but declared
                                //as symbol stream use value. For some symbol fonts works
                                encodingArray[code] = (ushort)fontProgram.GetGlyphThroughCmap(code);
                            }
                        }
                    }
                }
            }

            //amend encoding with font builtin encoding
            for (code = 0; code < 256; code++)
            {
                if (encodingArray[code] != 0)
                {
                    if (encodingVector[code] == null)
                    {
                        //if encoding entry is not assigned, use builtin encoding
                        if (fontProgram.EncodingVector != null)
                        {
                            if (fontProgram.EncodingVector[code] != null)
                            {
                                encodingVector[code] = fontProgram.EncodingVector[code];
                                continue;
                            }
                        }

                        encodingVector[code] = SimpleFontEncodings.StandardGlyphNames[code];
                    }
                }
            }

            fontProgram.EncodingVector = encodingVector;

            #endregion


            font.CodeToGlyph = encodingArray;
            // Simple fonts read one byte per code, so the CMap is a one-byte horizontal identity.
            // It carries the encoding name only when Encoding was a name.
            font.CodeCMap = CMap.CreateIdentity(true, 1);
            if (encodingName != null)
            {
                font.CodeCMap.Name = encodingName.Value;
            }
        }

        private static void ReadWidths(RenderFont font, PdfCosDictionary fontDictionary)
        {
            // Simple fonts use widths as written. Type3 fonts call the overload with a scale taken
            // from their FontMatrix.
            ReadWidths(font, fontDictionary, 1.0);
        }

        private static void ReadWidths(RenderFont font, PdfCosDictionary fontDictionary, double scale)
        {
            // The third slot of the default triple [first, last, width] receives MissingWidth,
            // cast to ushort.
            font.DefaultWidth[2] = (ushort)font.MissingWidth;

            // read widths array
            PdfCosArray Widths = fontDictionary[PdfNames.Widths] as PdfCosArray;
            if (Widths != null)
            {
                // The widths are stored as flat triples [code, code, width], one per code from
                // FirstChar to LastChar.
                int firstChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.FirstChar, 0);
                int lastChar = (int)fontDictionary.GetKeyValueAsNumber(PdfNames.LastChar, 0);

                // An invalid range collapses to code 0 alone. For example, FirstChar 32 and
                // LastChar 300 give a single triple that holds the first Widths value for code 0.
                if (firstChar < 0 || lastChar > 255 || firstChar > lastChar)
                {
                    firstChar = 0;
                    lastChar = 0;
                }

                double fvalue = 0;

                // The array is sized for the full range, so when Widths is shorter the trailing
                // triples stay all zero. For example, FirstChar 32, LastChar 34 and Widths [500
                // 600] give 32,32,500, 33,33,600, 0,0,0.
                font.Widths = new int[3 * (lastChar - firstChar + 1)];

                int cnt = lastChar - firstChar + 1;
                if (cnt > Widths.Length)
                {
                    cnt = Widths.Length;
                }


                for (int i = 0; i < cnt; i++)
                {
                    fvalue = Widths.GetElementAsNumber(i);
                    fvalue *= scale;

                    font.Widths[3 * i] = i + firstChar;
                    font.Widths[3 * i + 1] = i + firstChar;
                    // The width is truncated toward zero after scaling. A Type3 scale of 10 turns
                    // 50 into 500.
                    font.Widths[3 * i + 2] = (int)fvalue;
                }

                return;
            }
            else
            {
                //set width array to standard values if array in not present
                font.DefaultWidth = new int[] { 0, 65535, 1000 };

                string baseFont = fontDictionary.GetKeyValueAsString(PdfNames.BaseFont, "");

                if (baseFont == "")
                {
                    // When there is no BaseFont, as in a Type3 dictionary, Helvetica's standard
                    // widths are used.
                    baseFont = "/Helvetica";
                }

                // The standard widths are looked up by glyph name through the vector that
                // BuildEncoding stored on the program.
                font.Widths = StandardFontProgram.GetStandardWidths(baseFont, font.Program.Program.EncodingVector);
            }
        }

        /// <summary>
        /// The steps are: read CIDSystemInfo, build the encoding CMap from the Encoding name or
        /// stream, load the program, read any CIDToGIDMap or set a Unicode mapping for non-embedded
        /// fonts, then read the W and W2 metrics into sorted flat arrays. The result is null when
        /// the descriptor or program is missing.
        /// </summary>
        private static RenderFont CreateCidFont(PdfCosDictionary cidFont, PdfCosObject encodingObject, PdfCosStream toUnicode, PdfFontSubstitution fontSubstitution)
        {
            //embedded type0 font
            RenderFont database = new RenderFont();

            PdfCosDictionary fontDescriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (fontDescriptor == null)
            {
                return null;
            }

            //obtain registry and ordering
            string identifyer = "";
            PdfCosDictionary srcInfo = cidFont[PdfNames.CIDSystemInfo] as PdfCosDictionary;
            if (srcInfo != null)
            {
                string registry = srcInfo.GetKeyValueAsString(PdfNames.Registry, "");
                string ordering = srcInfo.GetKeyValueAsString(PdfNames.Ordering, "");
                // For example, Registry "Adobe" with Ordering "Japan1" gives "Adobe-Japan1". This
                // is used only for non-embedded fonts that have no CIDToGIDMap.
                identifyer = registry + "-" + ordering;
            }

            //initially set utnique NIL encoding because
            //value of Encoding entry has higher priority than
            //builtin font encoding.
            PdfCosName encoding = encodingObject as PdfCosName;
            if (encoding != null)
            {
                //initially set encoding to unique maping
                if (encoding.Value == "/Identity-H")
                {
                    // Identity-H and Identity-V read two-byte codes unchanged; the boolean selects
                    // the horizontal or vertical writing direction.
                    database.CodeCMap = CMap.CreateIdentity(true, 2);
                }
                else if (encoding.Value == "/Identity-V")
                {
                    database.CodeCMap = CMap.CreateIdentity(false, 2);
                }
                else
                {
                    // cos object reference can't be resolved because cos document can't be accessed here
                    database.CodeCMap = CMap.GetPredefined(encoding.Value);
                }
            }
            else if (encodingObject is PdfCosStream)
            {
                PdfCosName useCMap = (encodingObject as PdfCosStream)[PdfNames.CMapName] as PdfCosName;
                if (useCMap != null)
                {
                    // A stream named GB-EUC-H is replaced by the predefined GBK-EUC-H, and
                    // DLIdent-H by a two-byte identity. Any other stream, named or not, is parsed
                    // below.
                    if (useCMap.Value == "/GB-EUC-H")
                    {
                        //compatible cmap mapping
                        database.CodeCMap = CMap.GetPredefined("/GBK-EUC-H");
                    }
                    else if (useCMap.Value == "/DLIdent-H")
                    {
                        database.CodeCMap = CMap.CreateIdentity(true, 2);
                    }
                }

                if (database.CodeCMap == null)
                {
                    database.CodeCMap = CMap.Parse(encodingObject as PdfCosStream);
                }
            }

            string subType = cidFont.GetKeyValueAsString(PdfNames.Subtype, "");
            // The BaseFont read here may be the Type0 name written by LoadType0Font, which then
            // keys the substitution lookup.
            LoadFontProgram(database, fontDescriptor, cidFont.GetKeyValueAsString(PdfNames.BaseFont, ""), subType, true, fontSubstitution);

            FontProgram fontProgram = database.Program.Program;
            if (fontProgram == null)
            {
                // CID fonts get no Courier fallback in LoadFontProgram, so a missing program ends
                // here.
                return null;
            }

            GlyphMapping encodingType = fontProgram.GlyphLookup;
            
            //test if font is a truetype true
            PdfCosStream CIDToGIDMap = cidFont[PdfNames.CIDToGIDMap] as PdfCosStream;

            if (CIDToGIDMap != null)
            {
                //build cod to code mapping array
                Stream stream = CIDToGIDMap.DecodedStream;
                // The map holds big-endian two-byte glyph ids indexed by CID, and an odd trailing
                // byte is ignored. For example, bytes 00 03 01 02 give CID 0 glyph 3 and CID 1
                // glyph 258.
                database.CodeToGlyph = new ushort[stream.Length / 2];
                for (int i = 0; i < database.CodeToGlyph.Length; i++)
                {
                    database.CodeToGlyph[i] = (ushort)((stream.ReadByte() << 8) + stream.ReadByte());
                }
            }
            else if (!database.IsEmbedded)
            {
                // A non-embedded font without a map uses the program's Unicode cmap, with a
                // CID-to-Unicode CMap chosen by registry and ordering. Any other ordering leaves
                // CidToUnicode unset.
                fontProgram.SelectUnicodeCmap();

                //try substitute truetype font
                switch (identifyer)
                {
                    case "Adobe-CNS1":
                        database.CidToUnicode = CMap.GetPredefined("/Adobe-CNS1-UCS2");
                        break;
                    case "Adobe-GB1":
                        database.CidToUnicode = CMap.GetPredefined("/Adobe-GB1-UCS2");
                        break;
                    case "Adobe-Japan1":
                        database.CidToUnicode = CMap.GetPredefined("/Adobe-Japan1-UCS2");
                        break;
                    case "Adobe-Japan2":
                        database.CidToUnicode = CMap.GetPredefined("/Adobe-Japan2-UCS2");
                        break;
                    case "Adobe-Korea1":
                        database.CidToUnicode = CMap.GetPredefined("/Adobe-Korea1-UCS2");
                        break;
                }
            }

            // The writing direction follows the encoding CMap, not the font program.
            database.IsHorizontal = database.CodeCMap.IsHorizontal;

            //all types but not truetype embedded font
            if (encodingType == default(GlyphMapping) || encodingType == GlyphMapping.BuiltInEncoding)
            {
                //if CIDToGIDMap is supplied mapping of CodeSpaceRanges is different front then suggested by CMap.
                //aaply supplied mapping
                PdfCosStream cidToGIDMap = cidFont[PdfNames.CIDToGIDMap] as PdfCosStream;
                // For these lookup kinds the map is read again through PdfNumberReader, which
                // replaces the array built above. Without a map, a substituted program is refused
                // with an exception that reaches the caller.
                if (cidToGIDMap != null)
                {
                    byte[] buffer = new byte[64];
                    PdfStream stream = cidToGIDMap.DecodedStream;
                    database.CodeToGlyph = new ushort[stream.Length / 2];

                    for (int i = 0; i < database.CodeToGlyph.Length; i++)
                    {
                        database.CodeToGlyph[i] = PdfNumberReader.ReadUShort(stream, buffer);
                    }
                }
                else if (database.Program.IsSubstitute)
                {
                    //single byte to unicode conversion for some case not work like expected
                    //e.g. hmtx table does not use unicode or big5 encoding. toUnicode cmap is identity
                    //used width are based at CIDTOGIDMap which is in cmap csase identity.
                    //in this case creation of cidtogidmap not work
                    //similar case for DLIdent-H
                    throw new InvalidOperationException("Encoding CMap is not supported.");
                }
            }

            //default width
            ushort DW = (ushort)cidFont.GetKeyValueAsNumber(PdfNames.DW, 1000);
            
            // DW defaults to 1000 and is cast to ushort, then used as the width for every CID from
            // 0 to 65535 that W does not cover.
            database.DefaultWidth = new int[] { 0, 65535, DW };

            // read widths array
            PdfCosArray W = cidFont[PdfNames.W] as PdfCosArray;

            // W mixes two forms: "c [w1 w2 …]" gives consecutive CIDs their own widths, and
            // "cfirst clast w" gives a whole range one width. Both become flat triples [first,
            // last, width], kept sorted by first.
            if (W != null)
            {
                int first, second, code, cnt, num;
                PdfCosArray details = null;
                List<int> list = new List<int>();
                int index = 0;

                int num4 = W.Length;
                for (int i = 0; i + 1 < num4;)
                {
                    first = (ushort)W.GetElementAsNumber(i);
                    details = W[i + 1] as PdfCosArray;

                    index = list.Count;
                    // This scans back over the existing triples while their start is greater than
                    // first, so each group is inserted in order. For example, W = [10 [500 600] 5
                    // 8 700] yields (5,8,700), (10,10,500), (11,11,600).
                    for (int k = list.Count - 3; k >= 0; k -= 3)
                    {
                        if (first >= list[k])
                        {
                            break;
                        }

                        index = k;
                    }

                    if (details != null)
                    {
                        cnt = details.Length;
                        for (num = 0; num < cnt; num++)
                        {
                            code = (int)details.GetElementAsNumber(num);

                            list.Insert(index++, (ushort)(first + num));
                            list.Insert(index++, (ushort)(first + num));
                            list.Insert(index++, code);
                        }

                        i += 2;
                    }
                    else
                    {
                        // The range form needs two more elements. An incomplete trailing group
                        // stops the parse, and the entries read so far are kept.
                        if (i + 2 >= num4)
                        {
                            break;
                        }

                        second = (int)W.GetElementAsNumber(i + 1);
                        code = (int)W.GetElementAsNumber(i + 2);
                        list.Insert(index++, first);
                        list.Insert(index++, second);
                        list.Insert(index++, code);

                        i += 3;
                    }
                }


                if (list.Count > 0)
                {
                    // When the lowest start is not 0, a (0,0,0) triple is put in front. In the
                    // example above, (0,0,0) then precedes (5,8,700).
                    if (list[0] != 0)
                    {
                        list.InsertRange(0, new int[] { 0, 0, 0 });
                    }
                }

                database.Widths = list.ToArray();
            }

            PdfCosArray W2 = cidFont[PdfNames.W2] as PdfCosArray;
            // W2 is parsed the same way, into five-value groups [first, last, w1y, vx, vy]. In the
            // array form each CID takes three numbers, and leftover numbers beyond a multiple of
            // three are dropped.
            if (W2 != null)
            {
                int first, second, third, fourth, code, cnt, num;
                PdfCosArray details = null;
                List<int> list = new List<int>();
                int index = 0;

                int num3 = W2.Length;
                for (int i = 0; i + 1 < num3;)
                {
                    first = (ushort)W2.GetElementAsNumber(i);
                    details = W2[i + 1] as PdfCosArray;

                    index = list.Count;
                    for (int k = list.Count - 5; k >= 0; k -= 5)
                    {
                        if (first >= list[k])
                        {
                            break;
                        }

                        index = k;
                    }

                    if (details != null)
                    {
                        cnt = details.Length / 3;
                        for (num = 0; num < cnt; num++)
                        {
                            second = (int)details.GetElementAsNumber(3 * num);
                            third = (int)details.GetElementAsNumber(3 * num + 1);
                            fourth = (int)details.GetElementAsNumber(3 * num + 2);

                            list.Insert(index++, (ushort)(first + num));
                            list.Insert(index++, (ushort)(first + num));
                            list.Insert(index++, second);
                            list.Insert(index++, third);
                            list.Insert(index++, fourth);
                        }

                        i += 2;
                    }
                    else
                    {
                        // The range form needs four more elements after the start CID. A shorter
                        // tail ends the parse.
                        if (i + 4 >= num3)
                        {
                            break;
                        }

                        second = (int)W2.GetElementAsNumber(i + 1);
                        third = (int)W2.GetElementAsNumber(i + 2);
                        fourth = (int)W2.GetElementAsNumber(i + 3);
                        code = (int)W2.GetElementAsNumber(i + 4);
                        list.Insert(index++, first);
                        list.Insert(index++, second);
                        list.Insert(index++, third);
                        list.Insert(index++, fourth);
                        list.Insert(index++, code);

                        i += 5;
                    }
                }

                if (list.Count > 0)
                {
                    if (list[0] != 0)
                    {
                        // When the lowest start is not 0, a (0,0,0,0,0) group is put in front, as
                        // for W.
                        list.InsertRange(0, new int[] { 0, 0, 0, 0, 0 });
                    }
                }

                database.VerticalMetrics = list.ToArray();
            }

            return database;
        }

        #endregion

        #region Type3 Methods

        /// <summary>
        /// The Type3 program is created without a stream. FontMatrix is taken only when it has
        /// exactly 6 numbers, and FontBBox only when it has exactly 4; otherwise the program's own
        /// values stay. Encoding and widths then follow the simple-font steps, and CharProcs are
        /// read last.
        /// </summary>
        internal static RenderFont LoadType3Font(PdfCosDictionary fontDictionary)
        {
            RenderFont fontSubstitution = new RenderFont
            {
                Program = FontProgramEntry.Create(null, "/Type3", "", 0, false, false, false)
            };
            //always present
            Type3FontProgram type3Font = fontSubstitution.Program.Program as Type3FontProgram;

            //font martix
            PdfCosArray fontMatrix = fontDictionary[PdfNames.FontMatrix] as PdfCosArray;
            if (fontMatrix != null)
            {
                if (fontMatrix.Length == 6)
                {
                    double[] nums = NumberArrayReader.ToNumbers(fontMatrix);
                    type3Font.FontMatrix = new PdfMatrix(nums[0], nums[1], nums[2], nums[3], nums[4], nums[5]);
                }
            }

            //font charactert bound box
            PdfCosArray fontBBox = fontDictionary[PdfNames.FontBBox] as PdfCosArray;
            if (fontBBox != null)
            {
                if (fontBBox.Length == 4)
                {
                    type3Font.FontBBox = NumberArrayReader.ToNumbers(fontBBox);
                }
            }

            // The box is moved into text space by the font matrix, so a box of 0 0 1000 750 under
            // a 0.001 matrix covers 0 0 1 0.75.
            type3Font.FontBBox = type3Font.FontMatrix.TransformRectangle(
                type3Font.FontBBox[0],
                type3Font.FontBBox[1],
                type3Font.FontBBox[2],
                type3Font.FontBBox[3]);

            // The dictionary subtype "/Type3" matches no case in BuildEncoding's subtype switch,
            // so the program's own lookup kind decides how codes map.
            BuildEncoding(fontSubstitution, fontDictionary);

            // Widths are written in glyph space, and scaling by M11 times 1000 turns them into
            // thousandths of text space. A 0.001 matrix gives scale 1, while a 0.01 matrix turns
            // 50 into 500.
            ReadWidths(fontSubstitution, fontDictionary, type3Font.FontMatrix.M11 * 1000);

            PdfCosDictionary type3glyphs = fontDictionary[PdfNames.CharProcs] as PdfCosDictionary;
            if (type3glyphs != null)
            {
                type3Font.ReadCharProcs(type3glyphs);
            }

            return fontSubstitution;
        }
        #endregion
    }
}
