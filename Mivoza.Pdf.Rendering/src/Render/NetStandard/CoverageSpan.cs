namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One span of a scanline: first pixel x (address), pixel count (previousAddress) and the
    /// offset of its first coverage byte in the scanline's coverage array (outputMap).
    /// </summary>
    internal class CoverageSpan
    {
        internal int X;
        internal int Length;
        internal int CoverageOffset;
    }
}
