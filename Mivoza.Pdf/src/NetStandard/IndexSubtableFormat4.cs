/*
 * Index subtable holding explicit glyph id and offset pairs, kept in a dictionary keyed by glyph
 * id. firstGlyph plays no part in lookups.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndexSubtableFormat4 : IndexSubtable
    {
        private Dictionary<ushort, ushort> glyphOffsets;

        internal IndexSubtableFormat4()
        {
        }

        internal static IndexSubtableFormat4 Read(System.IO.Stream stream)
        {
            var instance = new IndexSubtableFormat4();
            // The stored count is one less than the number of pairs read, hence the + 1. Each pair
            // takes 4 bytes, so a count beyond the remaining bytes is clamped and the table marked
            // invalid.
            var count = (long)ReadUInt32(stream, ref instance.isValid) + 1;
            var available = System.Math.Max(0L, stream.Length - stream.Position) / 4;
            if (count > available)
            {
                instance.isValid = false;
                count = available;
            }
            var dataCollection = new ushort[count * 2];
            ReadUInt16Array(stream, dataCollection, ref instance.isValid);
            instance.glyphOffsets = new Dictionary<ushort, ushort>();
            // Entries alternate id and offset, and a repeated id keeps its last offset.
            for (var index = 0; index < dataCollection.Length; index += 2)
                instance.glyphOffsets[dataCollection[index]] = dataCollection[index + 1];
            return instance;
        }

        internal override uint GetGlyphOffset(ushort glyphId, ushort firstGlyph) => !this.glyphOffsets.ContainsKey(glyphId) ? 0U : this.glyphOffsets[glyphId];
    }
}
