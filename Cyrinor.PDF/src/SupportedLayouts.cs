/*
 * Builds four fixed tables of AutoPrintLayout objects: the 12 and 15 sizes, each with Cabrera off
 * and on. Every table holds the same eight views in the same order: _3x4, _3x4P1, _3x4P3, _6x2,
 * _12x1, _12COMPLEX, _3x1 and _1x1. Each entry passes channels (rows per column) and groups
 * (columns) to the constructor, which sizes the lead array to their product and copies the lead
 * list into it index by index. getFixedLead then reads that array column by column, as index r + c
 * * channels. A lead list longer than channels times groups would run past the end of that array
 * during construction, so the two counts must be kept in step.
 */
using Cyrinor.ECG;

namespace Cyrinor.PDF
{
    #region layouts

    /// <summary>
    /// readonly fixes only the array references. The AutoPrintLayout objects inside are shared by
    /// every reader of these fields and stay changeable through the public Leads setter. A caller
    /// that needs its own copy can take one with Clone, which also copies the lead and time-slice
    /// arrays.
    /// </summary>
    static class SupportedLayouts
    {
        /// <summary>
        /// In the _3x4 entries, column 0 holds I, II, III, column 1 holds aVR, aVL, aVF, and
        /// columns 2 and 3 are NONE, which getFixedLeadLabel prints as an empty label. At 2 ms per
        /// sample a cell is 10000 / 4 / 2 = 1250 samples long, and column 1 starts at 2500 / 2 =
        /// 1250. The P1 and P3 variants add rhythm rows, giving Rows of 4 and 6. _12COMPLEX has 3 x
        /// 9 = 27 cells but only 15 leads: X, Y, Z land in column 4, rows 0 to 2, and cells 15 to
        /// 26 keep the enum default. Only _1x1 is compacted, so its Rows is 12.
        /// </summary>
        public static readonly AutoPrintLayout[] Standard12AdultLayout = new AutoPrintLayout[] {
            new AutoPrintLayout(PDFCore.LeadView._3x4, 3, 4, 0, false, false, new int[] { 0, 2500, 5000, 7500 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P1, 3, 4, 1, false, false, new int[] { 0, 2500, 5000, 7500 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P3, 3, 4, 3, false, false, new int[] { 0, 2500, 5000, 7500 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._6x2, 6, 2, 0, false, false, new int[] { 0, 5000 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._12x1, 12, 1, 0, false, false, new int[] {0}, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._12COMPLEX, 3, 9, 0, false, false, new int[] {0,0,0,0,0,0,0,0,0}, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.X,SCPDefs.LEAD.Y,SCPDefs.LEAD.Z}),
            new AutoPrintLayout(PDFCore.LeadView._3x1, 3, 1, 0, false, false, new int[] { 0 }, new object[]{SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._1x1, 1, 1, 0, false, true, new int[] { 0 }, new object[]{SCPDefs.LEAD.NONE})
            };

        /// <summary>
        /// Same view names as the 12 table, but the grids differ. The _3x4 entries are 3 rows by 5
        /// columns starting every 2000 ms, or 1000 samples per cell at 2 ms. The _6x2 entry is 6 by
        /// 3 and the _12x1 entry is 15 by 1. In _6x2, X, Y, Z fill indices 15 to 17, which are rows
        /// 3 to 5 of column 2. Its starts 0, 3332 and 6664 match the cell length at 2 ms: 10000 / 3
        /// is 3333 in integer division, halved to 1666 samples, and 3332 / 2 is also 1666.
        /// </summary>
        public static readonly AutoPrintLayout[] Standard15AdultLayout = new AutoPrintLayout[] {
            new AutoPrintLayout(PDFCore.LeadView._3x4, 3, 5, 0, false, false, new int[] { 0, 2000, 4000, 6000, 8000 },new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P1, 3, 5, 1, false, false, new int[] { 0, 2000, 4000, 6000, 8000 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P3, 3, 5, 3, false, false, new int[] { 0, 2000, 4000, 6000, 8000 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._6x2, 6, 3, 0, false, false, new int[] { 0, 3332, 6664 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.X,SCPDefs.LEAD.Y,SCPDefs.LEAD.Z}),
            new AutoPrintLayout(PDFCore.LeadView._12x1, 15, 1, 0, false, false, new int[] { 0 }, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._12COMPLEX, 3, 9, 0, false, false, new int[] {0,0,0,0,0,0,0,0,0}, new object[]{SCPDefs.LEAD.I,SCPDefs.LEAD.II,SCPDefs.LEAD.III,SCPDefs.LEAD.aVR,SCPDefs.LEAD.aVL,SCPDefs.LEAD.aVF,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.X,SCPDefs.LEAD.Y,SCPDefs.LEAD.Z}),
            new AutoPrintLayout(PDFCore.LeadView._3x1, 3, 1, 0, false, false, new int[] { 0 }, new object[]{SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._1x1, 1, 1, 0, false, true, new int[] { 0 }, new object[]{SCPDefs.LEAD.NONE})
            };
        #region Cabrera
        /// <summary>
        /// Same sizes and timing as Standard12AdultLayout, but with Cabrera set and the limb leads
        /// reordered to aVL, I, aVR, II, aVF, III. In the _3x4 grid, column 0 therefore reads aVL,
        /// I, aVR and column 1 reads II, aVF, III. Because Cabrera is true, getFixedLeadLabel shows
        /// the aVR cell as -aVR and getFixedLeadMultiplier returns -1 for it, while every other
        /// lead gets +1. The _3x1 and _1x1 entries hold only NONE, so the flag does not change
        /// their fixed-cell labels or multipliers.
        /// </summary>
        public static readonly AutoPrintLayout[] Cabrera12AdultLayout = new AutoPrintLayout[] {
            new AutoPrintLayout(PDFCore.LeadView._3x4,        3, 4, 0, true, false, new int[] { 0, 2500, 5000, 7500 },new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P1,      3, 4, 1, true, false, new int[] { 0, 2500, 5000, 7500 }, new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P3,      3, 4, 3, true, false, new int[] { 0, 2500, 5000, 7500 }, new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._6x2,        6, 2, 0, true, false, new int[] { 0, 5000 },           new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._12x1,       12,1, 0, true, false, new int[] { 0 },                 new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._12COMPLEX,  3, 9, 0, true, false, new int[] {0,0,0,0,0,0,0,0,0},  new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,           SCPDefs.LEAD.X, SCPDefs.LEAD.Y,   SCPDefs.LEAD.Z          }),
            new AutoPrintLayout(PDFCore.LeadView._3x1,        3, 1, 0, true, false, new int[] { 0 },                 new object[]{SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._1x1,        1, 1, 0, true, true , new int[] { 0 },                 new object[]{SCPDefs.LEAD.NONE})
            };

        /// <summary>
        /// Cabrera counterpart of Standard15AdultLayout, with the same 3 x 5, 6 x 3 and 15 x 1
        /// grids and time slices and the reordered limb leads. In the _6x2 entry, column 0 reads
        /// aVL, I, -aVR, II, aVF, III, and X, Y, Z sit in rows 3 to 5 of column 2. getRhythmLabel
        /// and getRhythmLeadMultiplier also flip aVR, but they look the lead up in the map the
        /// caller passes, not in this grid.
        /// </summary>
        public static readonly AutoPrintLayout[] Cabrera15AdultLayout = new AutoPrintLayout[] {
            new AutoPrintLayout(PDFCore.LeadView._3x4,       3, 5, 0, true, false, new int[] { 0, 2000, 4000, 6000, 8000 },new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P1,     3, 5, 1, true, false, new int[] { 0, 2000, 4000, 6000, 8000 }, new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._3x4P3,     3, 5, 3, true, false, new int[] { 0, 2000, 4000, 6000, 8000 }, new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._6x2,       6, 3, 0, true,  false, new int[] { 0, 3332, 6664 }, new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.X,SCPDefs.LEAD.Y,SCPDefs.LEAD.Z}),
            new AutoPrintLayout(PDFCore.LeadView._12x1,      15, 1, 0, true,  false, new int[] { 0 },                 new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._12COMPLEX, 3, 9, 0, true,  false, new int[] {0,0,0,0,0,0,0,0,0},  new object[]{SCPDefs.LEAD.aVL,SCPDefs.LEAD.I,SCPDefs.LEAD.aVR,SCPDefs.LEAD.II,SCPDefs.LEAD.aVF,SCPDefs.LEAD.III,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE, SCPDefs.LEAD.X,    SCPDefs.LEAD.Y,    SCPDefs.LEAD.Z        }),
            new AutoPrintLayout(PDFCore.LeadView._3x1,       3, 1, 0, true,  false, new int[] { 0 },                 new object[]{SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE,SCPDefs.LEAD.NONE}),
            new AutoPrintLayout(PDFCore.LeadView._1x1,       1, 1, 0, true,  true , new int[] { 0 },                 new object[]{SCPDefs.LEAD.NONE})
            };

        #endregion
        #endregion

    }
}
