using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Common eight-byte header for the mapping formats: a format number, a second word and a
    /// 32-bit value.
    /// </summary>
    internal class MappingFormatHeader : OtfTable
    {
        private ushort format;
        private ushort imageFormat;
        private uint imageDataOffset;

        internal MappingFormatHeader()
        {
        }

        internal ushort Format => this.format;

        internal ushort ImageFormat => this.imageFormat;

        internal uint ImageDataOffset => this.imageDataOffset;

        internal static MappingFormatHeader Read(
            System.IO.Stream address,
            uint previousAddress)
        {
            var position = address.Position;
            var instance = new MappingFormatHeader();
            if (previousAddress > 0U)
                instance.IsValid = position + previousAddress <= address.Length;
            instance.format = ReadUInt16(address, ref instance.isValid);
            instance.imageFormat = ReadUInt16(address, ref instance.isValid);
            instance.imageDataOffset = ReadUInt32(address, ref instance.isValid);
            return instance;
        }
    }
}
