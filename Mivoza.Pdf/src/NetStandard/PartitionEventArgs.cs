/*
 * Holds the extended-metrics block that PfmParser.ReadExtendedMetrics reads in file order;
 * PfmParser.Parse takes cap height, x-height, descender and italic angle from it.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class PartitionEventArgs
    {
        internal ushort dsVersion;
        internal byte[] dsDriverName;
        internal ushort dsTechnology;
        internal ushort dsClip;
        internal ushort dsClip2;
        internal ushort dsPassthrough;
        internal short dsLogPixelsX;
        internal short dsLogPixelsY;
        internal short dsLogPoints;
        internal short dsBitsPerPel;
        internal short dsPelsWidth;
        internal short dsPelsHeight;
        internal short dsPolygonalCaps;

        public PartitionEventArgs()
        {

        }
    }
}
