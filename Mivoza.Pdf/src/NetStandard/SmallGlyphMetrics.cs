/*
 * Reads a small per-glyph bitmap metrics record from the current stream position and exposes its
 * five values read-only. When a length is given, it first checks that the record fits in the
 * stream, and each byte read then updates the same validity flag.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A five-byte metrics record, read in order. The third and fourth values are signed.
    /// </summary>
    internal class SmallGlyphMetrics : OtfTable
    {
        private byte height;
        private byte width;
        private sbyte bearingX;
        private sbyte bearingY;
        private byte advance;

        internal SmallGlyphMetrics()
        {
            this.tag = 1128418371;
        }

        internal byte Height => this.height;

        internal byte Width => this.width;

        internal sbyte BearingX => this.bearingX;

        internal sbyte BearingY => this.bearingY;

        internal byte Advance => this.advance;

        internal static SmallGlyphMetrics Read(System.IO.Stream stream, uint length)
        {
            var position = stream.Position;
            var instance = new SmallGlyphMetrics();
            // A zero length skips the bounds precheck, so validity depends on the byte reads
            // alone.
            if (length > 0U)
                instance.IsValid = position + (long)length <= stream.Length;
            instance.height = ReadByte(stream, ref instance.isValid);
            instance.width = ReadByte(stream, ref instance.isValid);
            // The byte is reinterpreted, not range-checked: 255 becomes -1 and 128 becomes -128.
            instance.bearingX = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.bearingY = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.advance = ReadByte(stream, ref instance.isValid);
            return instance;
        }
    }
}
