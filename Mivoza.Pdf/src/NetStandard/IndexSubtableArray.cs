/*
 * Reads one index-subtable record: the first and last glyph ids, then a 32-bit offset that, added
 * to outputMap, gives the absolute position of the subtable it then reads.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class IndexSubtableArray : OtfTable
    {
        private ushort firstGlyph;
        private ushort lastGlyph;
        private IndexSubtable subtable;

        internal IndexSubtableArray()
        {
        }

        internal ushort FirstGlyph => this.firstGlyph;

        internal ushort LastGlyph => this.lastGlyph;

        internal IndexSubtable Subtable => this.subtable;

        internal static IndexSubtableArray Read(
            System.IO.Stream stream,
            uint previousAddress,
            uint outputMap)
        {
            var position = stream.Position;
            var instance = new IndexSubtableArray();
            // A nonzero previousAddress is checked to fit between the current position and the
            // stream end, and the result marks the record valid or not.
            if (previousAddress > 0U)
                instance.IsValid = position + previousAddress <= stream.Length;
            instance.firstGlyph = ReadUInt16(stream, ref instance.isValid);
            instance.lastGlyph = ReadUInt16(stream, ref instance.isValid);
            var num1 = ReadUInt32(stream, ref instance.isValid);
            stream.Seek(outputMap + num1, System.IO.SeekOrigin.Begin);
            // The range is inclusive: first 10 and last 14 give 5 glyphs. The stream is left where
            // the subtable read stopped, not after this 8-byte record.
            instance.subtable = IndexSubtable.Read(stream, instance.lastGlyph - (uint)instance.firstGlyph + 1U);
            return instance;
        }
    }
}
