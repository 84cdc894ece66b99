/*
 * Builds the predefined horizontal half-width CMap from a small table of segments plus a one-entry
 * value table.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Render.NetStandard {
    internal partial class CMap {
        static CMap BuildUniJisUcs2HwH() {
            CMap batchSite = new CMap();
            batchSite.Name = "UniJIS-UCS2-HW-H";
            batchSite.IsHorizontal = true;
            batchSite.CodespaceRanges.Add(new CodeSpaceRange(0x00, 0, 0));
            ushort[,] sets = new ushort[,] {{ 0x20, 0xED, 231 }, { 0x5C, 0, 8719 }, { 0x5D, 0x85, 0x124 }, { 0xA5, 0, 0x123}};
            int count = sets.GetLength(0);
            for (int n = 0; n < count; n++) {
                // The middle column packs a span into its upper 14 bits, so the span is at most
                // 16383, and a kind into its low 2 bits; for example, 5 gives span 1 and kind 1.
                batchSite.Mappings.Add(new CMapSegment(sets[n, 0], (ushort)(sets[n, 1] >> 2), (CommandHelper)(sets[n, 1] & 3), sets[n, 2]));
            }

            ushort[] gids = {0};
            batchSite.Values.AddRange(gids);
            return batchSite;
        }
    }
}
