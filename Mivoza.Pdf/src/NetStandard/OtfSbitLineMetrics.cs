using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Parses a fixed block of twelve bytes. Ten of them are kept as signed or unsigned values, and
    /// the last two are read only to step past them.
    /// </summary>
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

        internal static OtfSbitLineMetrics Read(System.IO.Stream address, uint previousAddress)
        {
            var num = address.Position;
            var instance = new OtfSbitLineMetrics();
            // The length check runs only when a length is given; with zero the fields are still
            // read, and each reader reports a short stream through isValid.
            if (previousAddress > 0U)
                instance.IsValid = num + previousAddress <= address.Length;
            instance.ascender = (sbyte)ReadByte(address, ref instance.isValid);
            instance.descender = (sbyte)ReadByte(address, ref instance.isValid);
            instance.widthMax = ReadByte(address, ref instance.isValid);
            instance.caretSlopeNumerator = (sbyte)ReadByte(address, ref instance.isValid);
            instance.caretSlopeDenominator = (sbyte)ReadByte(address, ref instance.isValid);
            instance.caretOffset = (sbyte)ReadByte(address, ref instance.isValid);
            instance.minOriginSB = (sbyte)ReadByte(address, ref instance.isValid);
            instance.minAdvanceSB = (sbyte)ReadByte(address, ref instance.isValid);
            instance.maxBeforeBL = (sbyte)ReadByte(address, ref instance.isValid);
            instance.minAfterBL = (sbyte)ReadByte(address, ref instance.isValid);
            // These two reads keep the stream position at the end of the block for the next
            // reader.
            ReadByte(address, ref instance.isValid);
            ReadByte(address, ref instance.isValid);
            return instance;
        }
    }
}
