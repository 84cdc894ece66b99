/*
 * Describes one Data Matrix symbol size through eight stored counts, and derives from them the
 * size of each data region and of the whole mapping matrix. A region's size along an axis is the
 * symbol size, less two modules per region on that axis, divided by the region count. The mapping
 * matrix is the regions laid side by side without those border modules.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class DataMatrixSymbol
    {
        private int symbolRows;
        private int symbolColumns;
        /// <summary>
        /// Divides the symbol columns in RegionColumns, and so in MappingColumns. A value of zero
        /// makes those properties throw on integer division. The same rule holds for
        /// verticalRegions with the rows.
        /// </summary>
        private int horizontalRegions;
        private int verticalRegions;
        private int dataCodewords;
        private int errorCodewords;
        private int blockCount;
        private int dataCodewordsPerBlock;

        internal DataMatrixSymbol(int rows, int columns, int horizontalRegionCount, int verticalRegionCount, int dataCodewordCount,
            int errorCodewordCount, int interleavedBlockCount, int blockDataCodewordCount)
        {
            this.symbolRows = rows;
            this.symbolColumns = columns;
            this.horizontalRegions = horizontalRegionCount;
            this.verticalRegions = verticalRegionCount;
            this.dataCodewords = dataCodewordCount;
            this.errorCodewords = errorCodewordCount;
            this.blockCount = interleavedBlockCount;
            this.dataCodewordsPerBlock = blockDataCodewordCount;
        }

        internal int SymbolRows { get { return symbolRows; } }
        internal int SymbolColumns { get { return symbolColumns; } }
        /// <summary>
        /// Example: a 32-row symbol with 2 vertical regions gives (32 - 2 * 2) / 2 = 14 rows per
        /// region.
        /// </summary>
        internal int RegionRows { get { return (symbolRows - (2 * verticalRegions)) / verticalRegions; } }
        /// <summary>
        /// Same rule as RegionRows, applied to previousAddress and outputMap; outputMap must be
        /// non-zero.
        /// </summary>
        internal int RegionColumns { get { return (symbolColumns - (2 * horizontalRegions)) / horizontalRegions; } }
        internal int HorizontalRegions { get { return horizontalRegions; } }
        internal int VerticalRegions { get { return verticalRegions; } }
        /// <summary>
        /// With the same 32-row, 2-region symbol this is 14 * 2 = 28 rows, the symbol height
        /// without the region borders.
        /// </summary>
        internal int MappingRows { get { return RegionRows * verticalRegions; } }
        internal int MappingColumns { get { return RegionColumns * horizontalRegions; } }
        internal int DataCodewords { get { return dataCodewords; } }
        internal int ErrorCodewords { get { return errorCodewords; } }
        internal int BlockCount { get { return blockCount; } }
        internal int DataCodewordsPerBlock { get { return dataCodewordsPerBlock; } }
    }
}
