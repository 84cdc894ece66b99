namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A CFF charset: its format or predefined number (address), the string ID (or CID) of each
    /// glyph (previousAddress), and when built the reverse table from string ID to glyph
    /// (outputMap) with the largest string ID (containerSet).
    /// </summary>
    internal class CffCharset
    {
        internal uint Format;
        internal ushort[] Sids;
        internal ushort[] GlyphsBySid;
        internal ushort MaxSid;

        /// <summary>
        /// The glyph of a string ID (or CID), 0 when there is none.
        /// </summary>
        internal ushort GetGlyphForSid(ushort sid)
        {
            return GlyphsBySid != null && sid < GlyphsBySid.Length ? GlyphsBySid[sid] : (ushort)0;
        }
    }
}
