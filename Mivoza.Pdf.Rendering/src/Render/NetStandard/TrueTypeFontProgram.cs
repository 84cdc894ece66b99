using System.IO;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A TrueType font program: its tables are read by the OpenType parser, codes find glyphs
    /// through its cmap, and the glyph outlines come from the glyf table.
    /// </summary>
    internal class TrueTypeFontProgram : FontProgram
    {
        private const int TagLoca = 0x6C6F6361;
        private const int TagGlyf = 0x676C7966;

        private OtfEncodingRecordTable[] records;
        private uint[] offsets;
        private byte[] glyphData;

        internal TrueTypeFontProgram(Stream stream, int index)
        {
            glyphLookup = GlyphMapping.Cmap;
            OtfFont font = new OtfStreamParser(stream, index, null).LoadFont();
            records = font.CmapTable != null ? font.CmapTable.EncodingRecords : new OtfEncodingRecordTable[0];
            if (records.Length > 0)
            {
                cmapRecord = records[0];
            }
            OtfLocaTable loca = font.GetFontTable(TagLoca) as OtfLocaTable;
            OtfTable glyf = font.GetFontTable(TagGlyf);
            offsets = loca != null && loca.Offsets != null ? loca.Offsets : new uint[0];
            glyphData = glyf != null && glyf.TableData != null ? glyf.TableData : new byte[0];
            glyphCount = font.MaxpTable != null ? font.MaxpTable.NumGlyphs : System.Math.Max(0, offsets.Length - 1);
            if (font.HeadTable != null)
            {
                emUnits = font.HeadTable.UnitsPerEm;
                fontBoundingBox = new BoundingBox(font.HeadTable.XMin, font.HeadTable.YMin, font.HeadTable.XMax, font.HeadTable.YMax);
            }
            if (font.HheaTable != null)
            {
                ascender = font.HheaTable.Ascender;
                descender = font.HheaTable.Descender;
                lineHeight = (short)(ascender - descender);
            }
        }

        internal override OtfEncodingRecordTable[] CmapRecords
        {
            get { return records; }
        }

        /// <summary>
        /// Offsets of the glyphs in the glyf data (one more than the glyph count).
        /// </summary>
        internal uint[] Offsets
        {
            get { return offsets; }
        }

        /// <summary>
        /// The glyf table.
        /// </summary>
        internal byte[] GlyphData
        {
            get { return glyphData; }
        }

        /// <summary>
        /// A TrueType program has no encoding of its own; codes go through its cmap.
        /// </summary>
        internal override int GetGlyphForCode(int code)
        {
            return 0;
        }

        /// <summary>
        /// The glyph of a name, through its Unicode value and the Unicode cmap.
        /// </summary>
        internal override int GetGlyphForName(string name)
        {
            int unicode = PdfAdobeGlyphList.LookupGlyphCode(name);
            if (unicode == 0)
            {
                return 0;
            }
            foreach (OtfEncodingRecordTable record in records)
            {
                int glyph;
                if (record.PlatformID == 3 && record.EncodingID == 1 && record.EncodingMap.TryGetValue(unicode, out glyph))
                {
                    return glyph;
                }
            }
            return 0;
        }

        protected override GlyphDefinition ReadOutline(int glyph)
        {
            return new TrueTypeGlyphReader(this).ReadGlyph(glyph);
        }
    }
}
