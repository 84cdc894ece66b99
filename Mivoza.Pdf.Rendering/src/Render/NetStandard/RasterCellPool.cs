namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Vertex list creation for anti-aliased rastarization.
    /// </summary>
    internal class RasterCellPool
    {
        // Head of vertex list.
        private RasterCell head;

        // End of vertex list.
        private RasterCell tail;

        /// <summary>
        /// Initializes a new instance of the <see cref="RasterCellPool"/> class.
        /// </summary>
        internal RasterCellPool()
        {
            this.Reset();
        }
        /// <summary>
        /// Add point to the list.
        /// </summary>
        /// <param name="x">X position of a point.</param>
        /// <param name="y">Y position of a point.</param>
        /// <param name="cover">Initial cover value.</param>
        /// <param name="area">Initial area value.</param>
        /// <returns><see cref="RasterCell"/> class instance.</returns>
        internal RasterCell Add(int x, int y, int cover, int area)
        {
            // Reuse Points in list.
            RasterCell vertexTimestamp = this.tail.NextFree;

            // Reuse Points from the list or create new one.
            if (vertexTimestamp == null)
            {
                // The pool is used up, so a new node is allocated and linked after the tail; it
                // can then be reused after the next Rewind.
                vertexTimestamp = new RasterCell(x, y, cover, area);
                this.tail.NextFree = vertexTimestamp;
            }
            else
            {
                // Update point in list.
                vertexTimestamp.X = x;
                vertexTimestamp.Y = y;
                vertexTimestamp.Cover = cover;
                vertexTimestamp.Area = area;
                // Clearing both links is required: RebuildPath makes a cell the head of a row list
                // without resetting its row link.
                vertexTimestamp.NextInRow = null;
                vertexTimestamp.NextCommitted = null;
            }

            // Update the end of the list.
            this.tail = this.tail.NextFree;
            return vertexTimestamp;
        }

        internal void Rewind()
        {
            // Rewinds the tail to the head, so later Add calls reuse existing nodes and
            // overwrite cells handed out earlier.
            tail = head;
        }

        internal void Reset()
        {
            // Drops the whole pool and starts from a new sentinel at (32767, 32767) with zero
            // cover and area.
            head = tail = new RasterCell(32767, 32767, 0, 0);
        }
    }
}
