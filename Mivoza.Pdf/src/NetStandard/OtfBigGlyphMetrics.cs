/*
 * Reads an eight-byte glyph metrics record from an OpenType font stream into read-only properties.
 * Read takes each field in stream order and passes one isValid flag by ref to every read, so a
 * short stream marks the result invalid instead of throwing.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class OtfBigGlyphMetrics : OtfTable
    {
        private byte height;
        private byte width;
        private sbyte horiBearingX;
        private sbyte horiBearingY;
        private byte horiAdvance;
        private sbyte vertBearingX;
        private sbyte vertBearingY;
        private byte vertAdvance;

        internal OtfBigGlyphMetrics()
        {
            // The tag is shared with OtfSbitLineMetrics and Memory.
            this.tag = 1128418371;
        }

        internal byte Height => this.height;

        internal byte Width => this.width;

        internal sbyte HoriBearingX => this.horiBearingX;

        internal sbyte HoriBearingY => this.horiBearingY;

        internal byte HoriAdvance => this.horiAdvance;

        internal sbyte VertBearingX => this.vertBearingX;

        internal sbyte VertBearingY => this.vertBearingY;

        internal byte VertAdvance => this.vertAdvance;

        /// <summary>
        /// The field order here is the record's byte order, and on success the stream moves forward
        /// by exactly eight bytes.
        /// </summary>
        internal static OtfBigGlyphMetrics Read(System.IO.Stream stream, uint length)
        {
            var position = stream.Position;
            var instance = new OtfBigGlyphMetrics();
            // A length of 0 skips this bounds check, so only the single-byte reads decide
            // validity.
            if (length > 0U)
                instance.IsValid = position + length <= stream.Length;
            instance.height = ReadByte(stream, ref instance.isValid);
            instance.width = ReadByte(stream, ref instance.isValid);
            // Bearings are signed, so a stored byte 255 becomes -1, while heights, widths and
            // advances stay unsigned.
            instance.horiBearingX = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.horiBearingY = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.horiAdvance = ReadByte(stream, ref instance.isValid);
            instance.vertBearingX = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.vertBearingY = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.vertAdvance = ReadByte(stream, ref instance.isValid);
            return instance;
        }
    }
}
