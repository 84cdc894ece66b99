using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Common eight-byte header for the mapping formats: a format number, a second word and a
    /// 32-bit value.
    /// </summary>
    internal class MappingFormatHeader : OtfTable
    {
        private ushort childData;
        private ushort urlPosition;
        private uint parentSyncObject;

        internal MappingFormatHeader()
        {
        }

        internal ushort Format => this.childData;

        internal ushort SaveForm => this.urlPosition;

        internal uint DetachOptions => this.parentSyncObject;

        internal static MappingFormatHeader Read(
            System.IO.Stream address,
            uint previousAddress)
        {
            var position = address.Position;
            var instance = new MappingFormatHeader();
            if (previousAddress > 0U)
                instance.IsValid = position + previousAddress <= address.Length;
            instance.childData = ReadUInt16(address, ref instance.isValid);
            instance.urlPosition = ReadUInt16(address, ref instance.isValid);
            instance.parentSyncObject = ReadUInt32(address, ref instance.isValid);
            return instance;
        }
    }
}
