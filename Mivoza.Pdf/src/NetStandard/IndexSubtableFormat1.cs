/*
 * Index subtable with one 32-bit image-data offset per glyph in the record's range, looked up by
 * the glyph's position in that range.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndexSubtableFormat1 : IndexSubtable
    {
        private uint[] offsets;

        internal IndexSubtableFormat1()
        {
        }

        internal static IndexSubtableFormat1 Read(System.IO.Stream stream, uint glyphCount)
        {
            // The array is capped at the whole 4-byte values left in the stream. For example,
            // glyphCount 5 with 12 bytes left gives 3 entries and marks the table invalid.
            var available = System.Math.Max(0L, stream.Length - stream.Position) / 4;
            var instance = new IndexSubtableFormat1()
            {
                offsets = new uint[System.Math.Min(glyphCount, available)],
            };
            if (glyphCount > available)
                instance.isValid = false;
            ReadUInt32Array(stream, instance.offsets, ref instance.isValid);
            return instance;
        }

        /// <summary>
        /// Glyphs past the entries that were read return 0.
        /// </summary>
        internal override uint GetGlyphOffset(ushort glyphId, ushort firstGlyph) =>
          glyphId - firstGlyph >= this.offsets.Length ? 0U : this.offsets[glyphId - firstGlyph];
    }
}
