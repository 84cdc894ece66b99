/*
 * Reads a twelve-byte line metrics record from an OpenType bitmap font table into private fields.
 * Read reads one byte per field in stream order and shares one isValid flag by ref, so a short
 * stream yields an invalid result rather than an exception.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class OtfSbitLineMetrics : OtfTable
    {
        private sbyte ascender;
        private sbyte descender;
        private byte widthMax;
        private sbyte caretSlopeNumerator;
        private sbyte caretSlopeDenominator;
        private sbyte caretOffset;
        private sbyte minOriginSB;
        private sbyte minAdvanceSB;
        private sbyte maxBeforeBL;
        private sbyte minAfterBL;

        internal OtfSbitLineMetrics()
        {
            this.tag = 1128418371;
        }

        /// <summary>
        /// When length is nonzero, validity is first set from whether the current position plus
        /// length fits in the stream; with 0, only the reads decide it.
        /// </summary>
        internal static OtfSbitLineMetrics Read(System.IO.Stream stream, uint length)
        {
            var num = stream.Position;
            var instance = new OtfSbitLineMetrics();
            if (length > 0U)
                instance.IsValid = num + length <= stream.Length;
            // Every field except widthMax is signed, so a stored byte 0xF0 reads back as -16.
            instance.ascender = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.descender = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.widthMax = ReadByte(stream, ref instance.isValid);
            instance.caretSlopeNumerator = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.caretSlopeDenominator = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.caretOffset = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.minOriginSB = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.minAdvanceSB = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.maxBeforeBL = (sbyte)ReadByte(stream, ref instance.isValid);
            instance.minAfterBL = (sbyte)ReadByte(stream, ref instance.isValid);
            // Two trailing padding bytes are read and dropped so the stream ends after the full
            // twelve-byte record.
            ReadByte(stream, ref instance.isValid);
            ReadByte(stream, ref instance.isValid);
            return instance;
        }
    }
}
