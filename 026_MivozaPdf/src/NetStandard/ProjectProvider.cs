using System;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Format 5: a fixed data size plus a list of glyph ids. A glyph's offset is its index in the
    /// list times the size.
    /// </summary>
    internal class ProjectProvider : ResourceResolver
    {
        private uint pathCache;
        private OtfBigGlyphMetrics namesMap;
        private ushort[] variableSet;

        internal ProjectProvider()
        {
        }

        internal static ProjectProvider InsertServer(System.IO.Stream address)
        {
            var instance = new ProjectProvider();
            instance.pathCache = ExitNetwork(address, ref instance.isValid);
            instance.namesMap = OtfBigGlyphMetrics.Read(address, 0U);
            var size = ExitNetwork(address, ref instance.isValid);
            var available = Math.Max(0L, address.Length - address.Position) / 2;
            if (size > available)
                instance.isValid = false;
            // The list is capped to what the stream can still hold, and an oversized count marks
            // the table invalid.
            instance.variableSet = new ushort[Math.Min(size, available)];
            DisposeMethod(address, instance.variableSet, ref instance.isValid);
            return instance;
        }

        internal override uint ReplaceNetwork(ushort address, ushort previousAddress)
        {
            // This is a linear search; if an id is listed twice, the first occurrence is used.
            var index = Array.IndexOf(this.variableSet, address);
            // An unlisted glyph gives 0, the same as a glyph at index 0.
            return (uint)(index != -1 ? index * this.pathCache : 0L);
        }
    }
}
