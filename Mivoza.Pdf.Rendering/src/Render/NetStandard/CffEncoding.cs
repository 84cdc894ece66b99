namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A CFF encoding: its format byte (address), its offset or predefined number
    /// (previousAddress), the number of codes used (outputMap), and by code the glyph
    /// (variableEnabled) and the string ID (containerSet).
    /// </summary>
    internal class CffEncoding
    {
        internal short Format;
        internal int Offset;
        internal int CodeCount;
        internal ushort[] Glyphs;
        internal ushort[] Sids;
    }
}
