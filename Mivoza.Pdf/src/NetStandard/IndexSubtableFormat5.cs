/*
 * Index subtable for a sparse glyph list with one shared image size. The offset of a glyph is its
 * index in the list times that size.
 */
using System;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndexSubtableFormat5 : IndexSubtable
    {
        private uint imageSize;
        private OtfBigGlyphMetrics namesMap;
        private ushort[] glyphIds;

        internal IndexSubtableFormat5()
        {
        }

        internal static IndexSubtableFormat5 Read(System.IO.Stream stream)
        {
            var instance = new IndexSubtableFormat5();
            instance.imageSize = ReadUInt32(stream, ref instance.isValid);
            instance.namesMap = OtfBigGlyphMetrics.Read(stream, 0U);
            var size = ReadUInt32(stream, ref instance.isValid);
            // The list length is clamped to the 2-byte values left, and the table is marked
            // invalid when it is cut short.
            var available = Math.Max(0L, stream.Length - stream.Position) / 2;
            if (size > available)
                instance.isValid = false;
            instance.glyphIds = new ushort[Math.Min(size, available)];
            ReadUInt16Array(stream, instance.glyphIds, ref instance.isValid);
            return instance;
        }

        internal override uint GetGlyphOffset(ushort glyphId, ushort firstGlyph)
        {
            // Glyph ids [7, 9, 12] with size 30 give 2 × 30 = 60 for glyph 12. An unlisted glyph
            // returns 0, the same as the first listed glyph.
            var index = Array.IndexOf(this.glyphIds, glyphId);
            return (uint)(index != -1 ? index * this.imageSize : 0L);
        }
    }
}
