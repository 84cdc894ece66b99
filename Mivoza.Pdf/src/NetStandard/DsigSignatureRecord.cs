/*
 * Reads one signature record of an OpenType DSIG table. It reads three 32-bit fields (format,
 * length and block offset), seeks to the signature block, and reads the block there. The offset is
 * counted from the table start given by the caller, so reading leaves the stream at the block, not
 * after the record.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class DsigSignatureRecord : OtfTable
    {
        private uint format;
        private uint length;
        private uint signatureBlockOffset;
        private DsigSignatureBlock signatureBlock;

        internal DsigSignatureRecord()
        {
        }

        internal uint Format
        {
            get => this.format;
            set => this.format = value;
        }

        internal uint Length
        {
            get => this.length;
            set => this.length = value;
        }

        internal uint SignatureBlockOffset
        {
            get => this.signatureBlockOffset;
            set => this.signatureBlockOffset = value;
        }

        internal DsigSignatureBlock SignatureBlock
        {
            get => this.signatureBlock;
            set => this.signatureBlock = value;
        }

        internal static DsigSignatureRecord Read(
          System.IO.Stream stream,
          int previousAddress,
          long outputMap)
        {
            var instance = new DsigSignatureRecord();
            // previousAddress is a byte count. When it is positive, IsValid records whether that
            // many bytes remain from the current position. Zero skips the check, which is what
            // DsigTable passes.
            if (previousAddress > 0)
                instance.IsValid = stream.Position + previousAddress <= stream.Length;
            // All three reads share the record's validity flag by reference.
            instance.format = ReadUInt32(stream, ref instance.isValid);
            instance.length = ReadUInt32(stream, ref instance.isValid);
            instance.signatureBlockOffset = ReadUInt32(stream, ref instance.isValid);
            // Example: with the table starting at 1000 and signatureBlockOffset 24, the stream
            // seeks to byte 1024.
            stream.Seek(outputMap + (long)instance.signatureBlockOffset, System.IO.SeekOrigin.Begin);
            // The block is read with 0, so no remaining-length check is made for it.
            instance.signatureBlock = DsigSignatureBlock.Read(stream, 0);
            return instance;
        }
    }
}
