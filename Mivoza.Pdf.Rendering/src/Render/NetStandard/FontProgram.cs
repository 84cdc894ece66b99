using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Base of the font programs the renderer draws glyphs from (Type 1, CFF, TrueType, Type 3):
    /// how codes find glyphs (GlyphLookup), the cmap records and the selected one, the encoding
    /// vector, the metrics in font units, and the glyph outlines, which are read once and kept.
    /// </summary>
    internal abstract class FontProgram
    {
        /// <summary>
        /// How codes find glyphs.
        /// </summary>
        protected GlyphMapping glyphLookup;

        /// <summary>
        /// Number of glyphs.
        /// </summary>
        protected int glyphCount;

        /// <summary>
        /// Units per em.
        /// </summary>
        protected ushort emUnits = 1000;

        /// <summary>
        /// Font bounding box in font units.
        /// </summary>
        protected BoundingBox fontBoundingBox = new BoundingBox();

        /// <summary>
        /// Ascender, descender and line height in font units.
        /// </summary>
        protected short ascender;
        protected short descender;
        protected short lineHeight;

        /// <summary>
        /// Underline position and thickness in font units.
        /// </summary>
        protected short underlinePosition;
        protected short underlineThickness;

        /// <summary>
        /// The cmap record codes are mapped through.
        /// </summary>
        protected OtfEncodingRecordTable cmapRecord;

        /// <summary>
        /// Encoding vector: the glyph name of each code.
        /// </summary>
        protected string[] encodingVector;

        private Dictionary<int, GlyphDefinition> outlines = new Dictionary<int, GlyphDefinition>();

        /// <summary>
        /// Font name without the leading slash.
        /// </summary>
        internal string FontName;

        /// <summary>
        /// Font descriptor flags of the program.
        /// </summary>
        internal int DescriptorFlags;

        internal GlyphMapping GlyphLookup
        {
            get { return glyphLookup; }
        }

        /// <summary>
        /// Units per em.
        /// </summary>
        internal ushort UnitsPerEm
        {
            get { return emUnits; }
        }

        /// <summary>
        /// The selected cmap record.
        /// </summary>
        internal OtfEncodingRecordTable CmapRecord
        {
            get { return cmapRecord; }
            set { cmapRecord = value; }
        }

        /// <summary>
        /// The cmap records of the program.
        /// </summary>
        internal virtual OtfEncodingRecordTable[] CmapRecords
        {
            get { return null; }
        }

        /// <summary>
        /// The encoding vector.
        /// </summary>
        internal virtual string[] EncodingVector
        {
            get { return encodingVector; }
            set { encodingVector = value; }
        }

        /// <summary>
        /// The glyph of a code of the program's own encoding.
        /// </summary>
        internal abstract int GetGlyphForCode(int code);

        /// <summary>
        /// The glyph of a glyph name.
        /// </summary>
        internal abstract int GetGlyphForName(string name);

        /// <summary>
        /// Reads the outline of a glyph, in units of the em.
        /// </summary>
        protected abstract GlyphDefinition ReadOutline(int glyph);

        /// <summary>
        /// The glyph of a code through the selected cmap record (a symbol cmap also answers for
        /// the code plus 0xF000); without a filled record through the program's own encoding.
        /// </summary>
        internal int GetGlyphThroughCmap(int code)
        {
            if (cmapRecord != null && cmapRecord.EncodingMap != null && cmapRecord.EncodingMap.Count > 0)
            {
                int glyph;
                if (cmapRecord.EncodingMap.TryGetValue(code, out glyph) || cmapRecord.EncodingMap.TryGetValue(0xF000 + code, out glyph))
                {
                    return glyph;
                }
                return 0;
            }
            return GetGlyphForCode(code);
        }

        /// <summary>
        /// Selects the Windows Unicode cmap record when the program has one.
        /// </summary>
        internal void SelectUnicodeCmap()
        {
            OtfEncodingRecordTable[] records = CmapRecords;
            if (records == null)
            {
                return;
            }
            foreach (OtfEncodingRecordTable record in records)
            {
                if (record != null && record.PlatformID == 3 && record.EncodingID == 1)
                {
                    cmapRecord = record;
                    return;
                }
            }
        }

        /// <summary>
        /// The outline of a glyph, read on first use.
        /// </summary>
        internal GlyphDefinition RegisterOutline(int glyph, RenderFont font)
        {
            GlyphDefinition outline;
            lock (outlines)
            {
                if (!outlines.TryGetValue(glyph, out outline))
                {
                    outline = ReadOutline(glyph);
                    outlines[glyph] = outline;
                }
            }
            return outline;
        }
    }
}
