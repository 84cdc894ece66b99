using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Format 2: every glyph has the same data size, so offsets are computed rather than stored.
    /// </summary>
    internal class ProjectLoader : ResourceResolver
    {
        private uint pathCache;
        private OtfBigGlyphMetrics namesMap;

        internal ProjectLoader()
        {
        }

        internal static ProjectLoader InsertServer(System.IO.Stream address)
        {
            var instance = new ProjectLoader();
            instance.pathCache = ExitNetwork(address, ref instance.isValid);
            instance.namesMap = OtfBigGlyphMetrics.Read(address, 0U);
            return instance;
        }

        /// <summary>
        /// For example, glyph 7 in a run starting at 3 with size 12 gives (7 - 3) * 12 = 48.
        /// </summary>
        internal override uint ReplaceNetwork(ushort address, ushort previousAddress) => (address - (uint)previousAddress) * this.pathCache;
    }
}
