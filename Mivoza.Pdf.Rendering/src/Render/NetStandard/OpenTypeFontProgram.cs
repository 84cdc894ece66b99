using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// An OpenType font program: one with CFF outlines is read as a CFF program, whose glyphs are
    /// found by name (Mapping); one with TrueType outlines as a TrueType program, whose glyphs
    /// are found through its cmap.
    /// </summary>
    internal class OpenTypeFontProgram : FontProgram
    {
        private const int TagCff = 0x43464620;

        private FontProgram outlines;

        internal OpenTypeFontProgram(Stream stream, int index, bool isCidFont)
        {
            OtfFont font = new OtfStreamParser(stream, index, null).LoadFont();
            OtfTable cff = font.GetFontTable(TagCff);
            if (cff != null && cff.TableData != null && cff.TableData.Length > 0)
            {
                CffFontProgram program = new CffFontProgram();
                program.Parse(new MemoryStream(cff.TableData), isCidFont);
                outlines = program;
                glyphLookup = GlyphMapping.GlyphName;
            }
            else
            {
                stream.Position = 0;
                outlines = new TrueTypeFontProgram(stream, index);
                glyphLookup = GlyphMapping.Cmap;
            }
            cmapRecord = outlines.CmapRecord;
            emUnits = outlines.UnitsPerEm;
            if (font.CmapTable != null && font.CmapTable.EncodingRecords.Length > 0)
            {
                records = font.CmapTable.EncodingRecords;
                cmapRecord = records[0];
            }
        }

        private OtfEncodingRecordTable[] records;

        /// <summary>
        /// How codes find glyphs in this program.
        /// </summary>
        internal GlyphMapping Mapping
        {
            get { return glyphLookup; }
        }

        internal override OtfEncodingRecordTable[] CmapRecords
        {
            get { return records ?? outlines.CmapRecords; }
        }

        internal override string[] EncodingVector
        {
            get { return outlines.EncodingVector; }
            set { outlines.EncodingVector = value; }
        }

        internal override int GetGlyphForCode(int code)
        {
            return outlines.GetGlyphForCode(code);
        }

        internal override int GetGlyphForName(string name)
        {
            return outlines.GetGlyphForName(name);
        }

        protected override GlyphDefinition ReadOutline(int glyph)
        {
            return outlines.RegisterOutline(glyph, null);
        }
    }
}
