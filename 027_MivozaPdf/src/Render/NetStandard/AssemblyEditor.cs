namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A CFF charset: its format or predefined number (address), the string ID (or CID) of each
    /// glyph (previousAddress), and when built the reverse table from string ID to glyph
    /// (outputMap) with the largest string ID (containerSet).
    /// </summary>
    internal class AssemblyEditor
    {
        internal uint address;
        internal ushort[] previousAddress;
        internal ushort[] outputMap;
        internal ushort containerSet;

        /// <summary>
        /// The glyph of a string ID (or CID), 0 when there is none.
        /// </summary>
        internal ushort AddDialog(ushort sid)
        {
            return outputMap != null && sid < outputMap.Length ? outputMap[sid] : (ushort)0;
        }
    }
}
