using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Format 4: explicit pairs of glyph id and offset, each pair four bytes.
    /// </summary>
    internal class DockingPaneConverter : ResourceResolver
    {
        private Dictionary<ushort, ushort> userDataDisposed;

        internal DockingPaneConverter()
        {
        }

        internal static DockingPaneConverter InsertServer(System.IO.Stream address)
        {
            var instance = new DockingPaneConverter();
            // The stored value is one less than the number of pairs, so one is added.
            var count = (long)ExitNetwork(address, ref instance.isValid) + 1;
            var available = System.Math.Max(0L, address.Length - address.Position) / 4;
            if (count > available)
            {
                instance.isValid = false;
                count = available;
            }
            // Two ushorts per pair: even slots hold ids and odd slots hold offsets.
            var dataCollection = new ushort[count * 2];
            DisposeMethod(address, dataCollection, ref instance.isValid);
            instance.userDataDisposed = new Dictionary<ushort, ushort>();
            for (var index = 0; index < dataCollection.Length; index += 2)
                instance.userDataDisposed[dataCollection[index]] = dataCollection[index + 1];
            return instance;
        }

        /// <summary>
        /// Ids that are not listed map to 0.
        /// </summary>
        internal override uint ReplaceNetwork(ushort address, ushort previousAddress) => !this.userDataDisposed.ContainsKey(address) ? 0U : this.userDataDisposed[address];
    }
}
