/*
 * Reads a signature block record: two reserved 16-bit fields, a 32-bit length and that many bytes.
 * The inherited validity flag is passed by reference to each read, and a length longer than the
 * stream is capped to what remains.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Two 16-bit values, a 32-bit byte length and the bytes themselves.
    /// </summary>
    internal class DsigSignatureBlock : OtfTable
    {
        private ushort reserved1;
        private ushort reserved2;
        private uint dataLength;
        private byte[] data;

        internal DsigSignatureBlock()
        {
        }

        internal ushort Reserved1
        {
            get => this.reserved1;
            set => this.reserved1 = value;
        }

        internal ushort Reserved2
        {
            get => this.reserved2;
            set => this.reserved2 = value;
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

        internal static DsigSignatureBlock Read(System.IO.Stream stream, int length)
        {
            var instance = new DsigSignatureBlock();
            // With a positive length, the record is valid only if that many bytes remain from the
            // current position; a zero or negative length skips this check.
            if (length > 0)
                instance.IsValid = stream.Position + length <= stream.Length;
            instance.reserved1 = ReadUInt16(stream, ref instance.isValid);
            instance.reserved2 = ReadUInt16(stream, ref instance.isValid);
            instance.dataLength = ReadUInt32(stream, ref instance.isValid);
            var available = System.Math.Max(0L, stream.Length - stream.Position);
            // A length beyond the rest of the stream marks the record invalid, and only what
            // remains is read.
            if (instance.dataLength > available)
                instance.isValid = false;
            // Example: dataLength 16 with 10 bytes left gives a 10-byte Data array, so Data.Length
            // can differ from DataLength.
            instance.data = new byte[System.Math.Min(instance.dataLength, available)];
            ReadByteArray(stream, instance.data, ref instance.isValid);
            return instance;
        }
    }
}
