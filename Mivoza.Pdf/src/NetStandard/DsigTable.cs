/*
 * Reads a DSIG table header (version, signature count and flags) and then one signature record per
 * counted entry. It records where the table starts before reading anything, and passes that
 * position to each record so the record can seek to its signature block relative to the table.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class DsigTable : OtfTable
    {
        private uint version;
        private ushort signatureCount;
        private ushort flags;
        private DsigSignatureRecord[] signatureRecords;

        internal DsigTable()
        {
            this.tag = 1146308935;
        }

        internal uint Version
        {
            get => this.version;
            set => this.version = value;
        }

        internal ushort SignatureCount
        {
            get => this.signatureCount;
            set => this.signatureCount = value;
        }

        internal ushort Flags
        {
            get => this.flags;
            set => this.flags = value;
        }

        internal DsigSignatureRecord[] SignatureRecords
        {
            get => this.signatureRecords;
            set => this.signatureRecords = value;
        }

        internal static DsigTable Read(System.IO.Stream stream, uint length)
        {
            var instance = new DsigTable();
            // A nonzero length sets IsValid to whether the whole table fits in the rest of the
            // stream. Zero skips the check.
            if (length > 0U)
                instance.IsValid = stream.Position + length <= stream.Length;
            // Captured before the header is read, so this is the table's first byte, the base for
            // every record's block offset.
            var position = stream.Position;
            instance.version = ReadUInt32(stream, ref instance.isValid);
            instance.signatureCount = ReadUInt16(stream, ref instance.isValid);
            instance.flags = ReadUInt16(stream, ref instance.isValid);
            // The array is sized from the count just read. A count of 0 gives an empty array and
            // no record reads; the ushort type caps it at 65535.
            instance.signatureRecords = new DsigSignatureRecord[instance.signatureCount];
            for (var index = 0; index < (int)instance.signatureCount; ++index)
                instance.signatureRecords[index] = DsigSignatureRecord.Read(stream, 0, position);
            return instance;
        }
    }
}
