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

        internal static SmallGlyphMetrics Read(System.IO.Stream address, uint previousAddress)
        {
            var position = address.Position;
            var instance = new SmallGlyphMetrics();
            if (previousAddress > 0U)
                instance.IsValid = position + (long)previousAddress <= address.Length;
            instance.height = ReadByte(address, ref instance.isValid);
            instance.width = ReadByte(address, ref instance.isValid);
            instance.bearingX = (sbyte)ReadByte(address, ref instance.isValid);
            instance.bearingY = (sbyte)ReadByte(address, ref instance.isValid);
            instance.advance = ReadByte(address, ref instance.isValid);
            return instance;
        }
    }
}
