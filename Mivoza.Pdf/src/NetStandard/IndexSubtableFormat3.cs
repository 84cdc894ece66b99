/*
 * Index subtable like format 1, but with 16-bit offsets, one per glyph in the record's range.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndexSubtableFormat3 : IndexSubtable
    {
        private ushort[] syncObjectCollection;

        internal IndexSubtableFormat3()
        {
        }

        internal static IndexSubtableFormat3 Read(System.IO.Stream stream, uint glyphCount)
        {
            // Capacity counts the 2-byte values left. For example, glyphCount 6 with 8 bytes left
            // gives 4 entries and an invalid table, and reading proceeds with what fits.
            var available = System.Math.Max(0L, stream.Length - stream.Position) / 2;
            var instance = new IndexSubtableFormat3()
            {
                syncObjectCollection = new ushort[System.Math.Min(glyphCount, available)],
            };
            if (glyphCount > available)
                instance.isValid = false;
            ReadUInt16Array(stream, instance.syncObjectCollection, ref instance.isValid);
            return instance;
        }

        /// <summary>
        /// Glyphs past the entries that were read return 0.
        /// </summary>
        internal override uint GetGlyphOffset(ushort glyphId, ushort firstGlyph) =>
          glyphId - firstGlyph >= this.syncObjectCollection.Length ? 0U : this.syncObjectCollection[glyphId - firstGlyph];
    }
}
