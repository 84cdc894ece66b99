/*
 * Reads an eight-byte header from the stream's current position as two 16-bit words followed by
 * one 32-bit value, using the shared OtfTable readers. A positive previousAddress first sets the
 * validity flag by checking that it fits between the current position and the end of the stream.
 */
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
            System.IO.Stream stream,
            uint previousAddress)
        {
            var position = stream.Position;
            var instance = new MappingFormatHeader();
            // A previousAddress of zero skips the check and leaves IsValid untouched. For example,
            // position 100 with previousAddress 8 and stream length 107 gives 108 > 107, so the
            // header is marked invalid.
            if (previousAddress > 0U)
                instance.IsValid = position + previousAddress <= stream.Length;
            // The reads run in order without seeking, so the stream must already sit at the header
            // start. Each read passes isValid by reference, so all three update the same flag.
            instance.format = ReadUInt16(stream, ref instance.isValid);
            instance.imageFormat = ReadUInt16(stream, ref instance.isValid);
            instance.imageDataOffset = ReadUInt32(stream, ref instance.isValid);
            return instance;
        }
    }
}
