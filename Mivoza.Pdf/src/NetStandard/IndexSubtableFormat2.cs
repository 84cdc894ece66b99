/*
 * Index subtable whose glyphs all share one image size and one metrics block, so offsets are
 * computed rather than stored.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndexSubtableFormat2 : IndexSubtable
    {
        private uint imageSize;
        private OtfBigGlyphMetrics namesMap;

        internal IndexSubtableFormat2()
        {
        }

        internal static IndexSubtableFormat2 Read(System.IO.Stream stream)
        {
            var instance = new IndexSubtableFormat2();
            instance.imageSize = ReadUInt32(stream, ref instance.isValid);
            instance.namesMap = OtfBigGlyphMetrics.Read(stream, 0U);
            return instance;
        }

        /// <summary>
        /// The offset is the glyph's position times the size: first glyph 10, glyph 13 and size 20
        /// give 3 × 20 = 60.
        /// </summary>
        internal override uint GetGlyphOffset(ushort glyphId, ushort firstGlyph) => (glyphId - (uint)firstGlyph) * this.imageSize;
    }
}
