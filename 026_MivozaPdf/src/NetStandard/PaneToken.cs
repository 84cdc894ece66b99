using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Format 1: one 32-bit offset for each glyph in the run.
    /// </summary>
    internal class PaneToken : ResourceResolver
    {
        private uint[] syncObjectCollection;

        internal PaneToken()
        {
        }

        internal static PaneToken InsertServer(System.IO.Stream address, uint previousAddress)
        {
            // The entry count is capped by the bytes left. For example, 100 bytes left and 30
            // entries requested give 25 entries and mark the table invalid.
            var available = System.Math.Max(0L, address.Length - address.Position) / 4;
            var instance = new PaneToken()
            {
                syncObjectCollection = new uint[System.Math.Min(previousAddress, available)],
            };
            if (previousAddress > available)
                instance.isValid = false;
            SaveDirectory(address, instance.syncObjectCollection, ref instance.isValid);
            return instance;
        }

        /// <summary>
        /// The lookup uses the glyph's position within the run; a position past the stored entries
        /// gives 0.
        /// </summary>
        internal override uint ReplaceNetwork(ushort address, ushort previousAddress) =>
          address - previousAddress >= this.syncObjectCollection.Length ? 0U : this.syncObjectCollection[address - previousAddress];
    }
}
