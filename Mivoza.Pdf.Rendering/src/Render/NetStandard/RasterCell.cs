/*
 * A pooled cell that accumulates Cover and Area at an integer position: AddCoverage adds to them,
 * while SetCoverage and Set overwrite them. Three separate links let one cell sit at the same time
 * in a row chain (NextInRow), the RasterCellPool reuse chain (NextFree) and a committed chain
 * (NextCommitted).
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    // Vertex position point used by painter's algorithm computation.
    internal class RasterCell
    {
        internal int X;
        internal int Y;
        internal int Cover;
        internal int Area;
        internal RasterCell NextInRow;
        internal RasterCell NextFree;
        internal RasterCell NextCommitted;

        internal RasterCell(int x, int y, int cover, int area)
        {
            this.X = x;
            this.Y = y;
            this.Area = area;
            this.Cover = cover;
        }

        internal void Set(int vertexX, int vertexY, int gradientX, int gradientY)
        {
            this.X = vertexX;
            this.Y = vertexY;
            // The third argument goes to Cover and the fourth to Area, the same order the
            // constructor uses.
            this.Area = gradientY;
            this.Cover = gradientX;
        }

        internal void SetPosition(int gradientX, int gradientY)
        {
            this.X = gradientX;
            this.Y = gradientY;
        }

        internal void SetCoverage(int gradientX, int gradientY)
        {
            // Overwrites cover and area, whereas AddCoverage adds to them.
            this.Area = gradientY;
            this.Cover = gradientX;
        }

        internal void AddCoverage(int gradientX, int gradientY)
        {
            this.Area += gradientY;
            this.Cover += gradientX;
        }
    }
}
