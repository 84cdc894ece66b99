/*
 * One string in the LZW code table: its prefix code, its length, its last byte and its first byte.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class LzwTableEntry
    {
        internal LzwTableEntry()
        {
        }

        internal int Prefix { get; set; }

        internal ushort Length { get; set; }

        internal byte LastSymbol { get; set; }

        internal byte FirstSymbol { get; set; }
    }
}
