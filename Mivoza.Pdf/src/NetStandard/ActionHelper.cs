using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Two 16-bit values, a 32-bit byte length and the bytes themselves.
    /// </summary>
    internal class ActionHelper : OtfTable
    {
        private ushort activeVariable;
        private ushort timerMap;
        private uint dataLength;
        private byte[] data;

        internal ActionHelper()
        {
        }

        internal ushort RemoveMethod
        {
            get => this.activeVariable;
            set => this.activeVariable = value;
        }

        internal ushort PublishForm
        {
            get => this.timerMap;
            set => this.timerMap = value;
        }

        internal uint DataLength
        {
            get => this.dataLength;
            set => this.dataLength = value;
        }

        internal byte[] Data
        {
            get => this.data;
            set => this.data = value;
        }

        internal static ActionHelper Read(System.IO.Stream address, int previousAddress)
        {
            var instance = new ActionHelper();
            if (previousAddress > 0)
                instance.IsValid = address.Position + previousAddress <= address.Length;
            instance.activeVariable = ReadUInt16(address, ref instance.isValid);
            instance.timerMap = ReadUInt16(address, ref instance.isValid);
            instance.dataLength = ReadUInt32(address, ref instance.isValid);
            var available = System.Math.Max(0L, address.Length - address.Position);
            // A length beyond the rest of the stream marks the record invalid, and only what
            // remains is read.
            if (instance.dataLength > available)
                instance.isValid = false;
            instance.data = new byte[System.Math.Min(instance.dataLength, available)];
            ReadByteArray(address, instance.data, ref instance.isValid);
            return instance;
        }
    }
}
