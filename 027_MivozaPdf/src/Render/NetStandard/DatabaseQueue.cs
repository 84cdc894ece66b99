using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Base of the font programs the renderer draws glyphs from (Type 1, CFF, TrueType, Type 3):
    /// how codes find glyphs (PrintAction), the cmap records and the selected one, the encoding
    /// vector, the metrics in font units, and the glyph outlines, which are read once and kept.
    /// </summary>
    internal abstract class DatabaseQueue
    {
        /// <summary>
        /// How codes find glyphs.
        /// </summary>
        protected MenuLayout keywordsAvailable;

        /// <summary>
        /// Number of glyphs.
        /// </summary>
        protected int SplitConnection;

        /// <summary>
        /// Units per em.
        /// </summary>
        protected ushort childUrl = 1000;

        /// <summary>
        /// Font bounding box in font units.
        /// </summary>
        protected BoundingBox idList = new BoundingBox();

        /// <summary>
        /// Ascender, descender and line height in font units.
        /// </summary>
        protected short propStoreCount;
        protected short pathMap;
        protected short dataEnabled;

        /// <summary>
        /// Underline position and thickness in font units.
        /// </summary>
        protected short keywordsCache;
        protected short fontPosition;

        /// <summary>
        /// The cmap record codes are mapped through.
        /// </summary>
        protected OtfEncodingRecordTable managerID;

        /// <summary>
        /// Encoding vector: the glyph name of each code.
        /// </summary>
        protected string[] windowInstance;

        private Dictionary<int, GlyphDefinition> outlines = new Dictionary<int, GlyphDefinition>();

        /// <summary>
        /// Font name without the leading slash.
        /// </summary>
        internal string DetachVector;

        /// <summary>
        /// Font descriptor flags of the program.
        /// </summary>
        internal int CheckDockingPane;

        internal MenuLayout PrintAction
        {
            get { return keywordsAvailable; }
        }

        /// <summary>
        /// Units per em.
        /// </summary>
        internal ushort ReduceLine
        {
            get { return childUrl; }
        }

        /// <summary>
        /// The selected cmap record.
        /// </summary>
        internal OtfEncodingRecordTable RebuildFile
        {
            get { return managerID; }
            set { managerID = value; }
        }

        /// <summary>
        /// The cmap records of the program.
        /// </summary>
        internal virtual OtfEncodingRecordTable[] UncheckDrive
        {
            get { return null; }
        }

        /// <summary>
        /// The encoding vector.
        /// </summary>
        internal virtual string[] CloneView
        {
            get { return windowInstance; }
            set { windowInstance = value; }
        }

        /// <summary>
        /// The glyph of a code of the program's own encoding.
        /// </summary>
        internal abstract int OrderDialog(int code);

        /// <summary>
        /// The glyph of a glyph name.
        /// </summary>
        internal abstract int FormatAddin(string name);

        /// <summary>
        /// Reads the outline of a glyph, in units of the em.
        /// </summary>
        protected abstract GlyphDefinition CloseSolution(int glyph);

        /// <summary>
        /// The glyph of a code through the selected cmap record (a symbol cmap also answers for
        /// the code plus 0xF000); without a filled record through the program's own encoding.
        /// </summary>
        internal int CopyNetwork(int code)
        {
            if (managerID != null && managerID.EncodingMap != null && managerID.EncodingMap.Count > 0)
            {
                int glyph;
                if (managerID.EncodingMap.TryGetValue(code, out glyph) || managerID.EncodingMap.TryGetValue(0xF000 + code, out glyph))
                {
                    return glyph;
                }
                return 0;
            }
            return OrderDialog(code);
        }

        /// <summary>
        /// Selects the Windows Unicode cmap record when the program has one.
        /// </summary>
        internal void JoinPartition()
        {
            OtfEncodingRecordTable[] records = UncheckDrive;
            if (records == null)
            {
                return;
            }
            foreach (OtfEncodingRecordTable record in records)
            {
                if (record != null && record.PlatformID == 3 && record.EncodingID == 1)
                {
                    managerID = record;
                    return;
                }
            }
        }

        /// <summary>
        /// The outline of a glyph, read on first use.
        /// </summary>
        internal GlyphDefinition RegisterOutline(int glyph, SelectionEditor font)
        {
            GlyphDefinition outline;
            lock (outlines)
            {
                if (!outlines.TryGetValue(glyph, out outline))
                {
                    outline = CloseSolution(glyph);
                    outlines[glyph] = outline;
                }
            }
            return outline;
        }
    }
}
