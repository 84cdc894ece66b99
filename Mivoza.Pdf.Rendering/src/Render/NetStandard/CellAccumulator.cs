/*
 * Turns polygon edges, given in fixed point with 8 fractional bits, into per-cell coverage for
 * scan conversion, where a cell spans 256 units on each axis. MoveTo and LineTo walk each edge
 * across cells, adding a cover change and an area term to the current cell, which comes from a
 * shared RasterCellPool. Whenever the walk moves to another cell, the old one is linked into a
 * committed list if it holds anything. SortCells then buckets committed cells into per-row lists
 * ordered by X, which RowCells returns. A MoveTo after sorting starts over with empty lists.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// <para>Vertex list creation for painter's algorithm computation.</para>
    /// Basic algorithm is straight, but optimization for solid areas reuses lines and points.
    /// </summary>
    internal class CellAccumulator
    {
        /// <summary>
        /// The cell being built; CommitCell links it into the committed list only if its area or
        /// cover is nonzero.
        /// </summary>
        private RasterCell currentCell;
        private RasterCellPool cellPool;
        /// <summary>
        /// Pen position in fixed point; it is where the next LineTo edge starts.
        /// </summary>
        private int penX;
        private int penY;
        /// <summary>
        /// Cell-unit bounds of every cell that MoveToCell moved to, including cells that never got
        /// coverage; while MinX is int.MaxValue, no cell has been visited.
        /// </summary>
        internal int MinX;
        internal int MinY;
        internal int MaxX;
        internal int MaxY;
        /// <summary>
        /// True once SortCells has bucketed the cells by row.
        /// </summary>
        private bool sorted;
        /// <summary>
        /// Tail of the committed list, to which CommitCell appends.
        /// </summary>
        private RasterCell lastCell;
        /// <summary>
        /// Sentinel head of the committed list; its successor is the first real cell.
        /// </summary>
        private RasterCell headCell;
        /// <summary>
        /// Per-row list heads indexed by Y - MinY, filled by SortCells.
        /// </summary>
        private RasterCell[] rows;

        /// <summary>
        /// Initializes a new instance of the <see cref="CellAccumulator"/> class.
        /// </summary>
        /// <param name="address">Reuses vertex list.</param>
        internal CellAccumulator(RasterCellPool address)
        {
            this.headCell = new RasterCell(32767, 32767, 0, 0);
            this.lastCell = this.headCell;
            this.rows = null;
            this.cellPool = address;

            // Placeholder at 32767, 32767, so the first MoveTo to any other cell switches cells
            // and records bounds.
            this.currentCell = address.Add(32767, 32767, 0, 0);

            this.penX = 0;
            this.penY = 0;

            this.MinX = int.MaxValue;
            this.MinY = int.MaxValue;

            this.MaxX = int.MinValue;
            this.MaxY = int.MinValue;

            this.sorted = false;
        }

        internal CellAccumulator(CellAccumulator address)
        {

        }

        internal bool IsSorted
        {
            get
            {
                return this.sorted;
            }
        }

        /// <summary>
        /// Reports visited cells rather than committed coverage, because only MoveToCell changes
        /// MinX.
        /// </summary>
        internal bool HasCells
        {
            get
            {
                return this.MinX != int.MaxValue;
            }
        }

        /// <summary>
        /// Lists cells in commit order, linked by NextCommitted; the cell being built is absent
        /// until CommitCell runs.
        /// </summary>
        internal RasterCell FirstCell
        {
            get
            {
                return this.headCell.NextCommitted;
            }
        }

        /// <summary>
        /// Switches cells only when the target differs; the old cell is committed and a fresh
        /// pooled cell starts. Returning to an earlier cell therefore creates a second cell with
        /// the same coordinates, and both stay in the lists.
        /// </summary>
        private void MoveToCell(int cellX, int cellY)
        {
            if (this.currentCell.X != cellX || this.currentCell.Y != cellY)
            {
                this.CommitCell();
                this.currentCell = this.cellPool.Add(cellX, cellY, 0, 0);

                if (cellX < this.MinX) { this.MinX = cellX; }
                if (cellX > this.MaxX) { this.MaxX = cellX; }

                if (cellY < this.MinY) { this.MinY = cellY; }
                if (cellY > this.MaxY) { this.MaxY = cellY; }
            }
        }

        private void CommitCell()
        {
            // The check against lastCell stops a cell from being linked twice when CommitCell runs
            // again with no move in between, for example through SortCells; cells with zero area
            // and cover are dropped.
            if (this.currentCell != this.lastCell && (this.currentCell.Area != 0 || this.currentCell.Cover != 0))
            {
                this.lastCell.NextCommitted = this.currentCell;
                this.lastCell = this.currentCell;
            }
        }

        /// <summary>
        /// Adds the part of an edge that lies inside one cell row, with x in fixed point and y as
        /// fractions 0..256 of the row. A horizontal piece only moves to the end cell. A piece
        /// inside one cell adds cover fracY2-fracY1 and area (fracX1+fracX2) times that cover. For
        /// example, x 0x120→0x180 with y 0→0x40 gives cover 64 and area (32+128)*64 = 10240. A
        /// piece crossing cells divides its dy among them exactly, using integer division with a
        /// carried remainder.
        /// </summary>
        private void AddRowSegment(int row, int x1, int fracY1, int x2, int fracY2)
        {
            int cellX1 = x1 >> 8;
            int cellX2 = x2 >> 8;
            int fracX1 = x1 & 0xFF;
            int fracX2 = x2 & 0xFF;

            if (fracY1 == fracY2)
            {
                this.MoveToCell(cellX2, row);
            }

            else if (cellX1 == cellX2)
            {
                int delta = fracY2 - fracY1;
                this.currentCell.AddCoverage(delta, (fracX1 + fracX2) * delta);
            }
            else
            {
                // Set integer multiple numerator and denumiter to min possible size.
                // Linear interpolation will be used for X coordinate.
                int product = (0x100 - fracX1) * (fracY2 - fracY1);
                // The start cell's right edge (256), or its left edge (0) when the edge runs
                // leftward.
                int first = 0x100;
                int deltaX;
                int step = 1;
                deltaX = x2 - x1;

                if (deltaX < 0)
                {
                    product = fracX1 * (fracY2 - fracY1);
                    first = 0x00;
                    step = -1;
                    deltaX = -deltaX;
                }

                // Gives the dy inside the first cell; for example, fracX1 0xC0, dx 0x200 and dy
                // 0x80 give (256-192)*128/512 = 16.
                int delta = product / deltaX;
                int remainder = product % deltaX;

                // Fix division for negative numbers.
                if (remainder < 0)
                {
                    delta--;
                    remainder += deltaX;
                }

                // The area uses the x fractions at both ends of this piece: fracX1 and the cell
                // edge it leaves through.
                this.currentCell.AddCoverage(delta, (fracX1 + first) * delta);

                cellX1 += step;
                this.MoveToCell(cellX1, row);

                fracY1 += delta;

                if (cellX1 != cellX2)
                {
                    // fracY1 has already moved by delta, so this is 256 times the whole dy, and
                    // lift is the dy per fully crossed cell.
                    product = 0x100 * (fracY2 - fracY1 + delta);
                    int lift = product / deltaX;
                    int rem = product % deltaX;
                    if (rem < 0)
                    {
                        lift--;
                        rem += deltaX;
                    }

                    // Biasing the remainder by -deltaX means that remainder >= 0 marks the point
                    // where the carried fractions reach a whole unit, which adds one to that
                    // cell's dy.
                    remainder -= deltaX;
                    while (cellX1 != cellX2)
                    {
                        delta = lift;
                        remainder += rem;
                        if (remainder >= 0)
                        {
                            remainder -= deltaX;
                            delta++;
                        }

                        // A fully crossed cell spans x 0..256, so its area is 256 per unit of
                        // cover.
                        this.currentCell.AddCoverage(delta, 0x100 * delta);
                        fracY1 += delta;

                        cellX1 += step;
                        this.MoveToCell(cellX1, row);
                    }
                }

                // The last cell takes whatever dy is left, so the row's total cover equals
                // fracY2-fracY1 exactly despite rounding.
                delta = fracY2 - fracY1;
                this.currentCell.AddCoverage(delta, (fracX2 + 0x100 - first) * delta);
            }
        }

        /// <summary>
        /// Splits an edge into per-row pieces for AddRowSegment. An edge with |dx| of 0x400000 or
        /// more is first halved recursively, which keeps products such as 256*dx below 2^31.
        /// </summary>
        private void AddLine(int x1, int y1, int x2, int y2)
        {
            int limit = 0x400000;
            int deltaX = x2 - x1;

            if (deltaX >= limit || deltaX <= -limit)
            {
                int midX = (x1 + x2) >> 1;
                int midY = (y1 + y2) >> 1;
                this.AddLine(x1, y1, midX, midY);
                this.AddLine(midX, midY, x2, y2);
                return;
            }

            int deltaY = y2 - y1;
            // Rows of the two endpoints, with fracY giving each point's position inside its row,
            // 0..255.
            int row = y1 >> 8;
            int lastRow = y2 >> 8;
            int fracY1 = y1 & 0xFF;
            int fracY2 = y2 & 0xFF;

            if (row == lastRow)
            {
                this.AddRowSegment(row, x1, fracY1, x2, fracY2);
            }
            else
            {
                int step = 1;

                if (deltaX == 0)
                {
                    // Vertical line.
                    int column = x1 >> 8;
                    // The minus binds tighter than the shift, so this is twice the x fraction; the
                    // area is twice x times cover, as in AddRowSegment.
                    int twoFracX = x1 - (column << 8) << 1;

                    int first = 0x100;
                    if (deltaY < 0)
                    {
                        first = 0x00;
                        step = -1;
                    }

                    // The first row is covered from fracY1 to 256 when y grows, or to 0 when it
                    // falls; for example, fracY1 0x40 rising gives 192.
                    int delta = first - fracY1;
                    this.currentCell.AddCoverage(delta, twoFracX * delta);

                    row += step;
                    this.MoveToCell(column, row);

                    // Gives +256 for rising edges and -256 for falling ones. Each interior cell is
                    // new from MoveToCell, so SetCoverage gives the same result as adding.
                    delta = first + first - 0x100;
                    int area = twoFracX * delta;
                    while (row != lastRow)
                    {
                        this.currentCell.SetCoverage(delta, area);
                        row += step;
                        this.MoveToCell(column, row);
                    }

                    // In the last row, the cover runs from the edge the line entered by (0 when
                    // rising, 256 when falling) to fracY2.
                    delta = fracY2 - 0x100 + first;
                    this.currentCell.AddCoverage(delta, twoFracX * delta);
                }
                else
                {
                    // Set integer multiple numerator and denumiter to min possible size.
                    int product = (0x100 - fracY1) * deltaX;
                    int first = 0x100;
                    if (deltaY < 0)
                    {
                        product = fracY1 * deltaX;
                        first = 0;
                        step = -1;
                        deltaY = -deltaY;
                    }

                    // Gives the x advance in the first row; for example, fracY1 0x80, dx 0x300 and
                    // dy 0x400 give 128*768/1024 = 96.
                    int delta = product / deltaY;
                    int remainder = product % deltaY;
                    if (remainder < 0)
                    {
                        delta--; // Fix division for negative numbers.
                        remainder += deltaY;
                    }

                    // === Points on first row.
                    int x = x1 + delta;
                    // The first piece runs from fracY1 to the row edge `first`, at which point x
                    // has reached x1 + delta.
                    this.AddRowSegment(row, x1, fracY1, x, first);

                    // === Points in line interior.

                    row += step;
                    this.MoveToCell(x >> 8, row);

                    if (row != lastRow)
                    {
                        // Each full row advances x by lift, with the remainder carried as in
                        // AddRowSegment, so the accumulated x never drifts from the exact line.
                        product = 0x100 * deltaX;
                        int lift = product / deltaY;
                        int rem = product % deltaY;
                        if (rem < 0)
                        {
                            lift--; // Fix division for negative numbers.
                            rem += deltaY;
                        }

                        remainder -= deltaY;
                        while (row != lastRow)
                        {
                            delta = lift;
                            remainder += rem;
                            if (remainder >= 0)
                            {
                                remainder -= deltaY;
                                delta++;
                            }

                            int nextX = x + delta;
                            // An interior row runs from the edge opposite `first` to `first`,
                            // covering the whole row height.
                            this.AddRowSegment(row, x, 0x100 - first, nextX, first);
                            x = nextX;

                            row += step;
                            this.MoveToCell(x >> 8, row);
                        }
                    }

                    // === Points on last row.
                    this.AddRowSegment(row, x, 0x100 - first, x2, fracY2);
                }
            }
        }

        /// <summary>
        /// Drops the committed list and row buckets, takes a new placeholder cell from the pool,
        /// and clears the bounds.
        /// </summary>
        internal void Reset()
        {
            this.headCell.NextCommitted = null;
            this.lastCell = this.headCell;
            this.rows = null;

            this.currentCell = this.cellPool.Add(32767, 32767, 0, 0);
            this.penX = 0;
            this.penY = 0;
            this.MinX = int.MaxValue;
            this.MinY = int.MaxValue;
            this.MaxX = -int.MaxValue;
            this.MaxY = -int.MaxValue;
            this.sorted = false;
        }

        /// <summary>
        /// Only moves the pen and switches cells without adding coverage. After SortCells it
        /// discards everything; otherwise cells from earlier subpaths stay.
        /// </summary>
        internal void MoveTo(int x, int y)
        {
            if (this.sorted)
            {
                this.Reset();
            }

            this.MoveToCell(x >> 8, y >> 8);
            this.penX = x;
            this.penY = y;
        }

        /// <summary>
        /// Clearing sorted makes the next SortCells bucket the cells again.
        /// </summary>
        internal void LineTo(int x, int y)
        {
            // Add filled points and for new segment.
            this.AddLine(this.penX, this.penY, x, y);
            this.penX = x;
            this.penY = y;

            this.sorted = false;
        }

        /// <summary>
        /// Commits the pending cell, then inserts each committed cell into its row's list in X
        /// order, placing a cell ahead of existing cells with equal X. If nothing was committed, it
        /// returns with sorted still false. Rows with no committed cell stay null.
        /// </summary>
        internal void SortCells()
        {
            if (this.sorted)
            {
                return;
            }

            this.CommitCell();

            if (this.headCell.NextCommitted == null)
            {
                return;
            }

            int rowCount;
            rowCount = this.MaxY - this.MinY + 1;
            this.rows = new RasterCell[rowCount];

            // Intersections cache list is sorted by X.
            RasterCell point = this.headCell.NextCommitted;
            while (point != null)
            {
                if (this.rows[point.Y - this.MinY] == null)
                {
                    // Create segment list and add point to list of apropriate segment.
                    point.NextInRow = null;
                    this.rows[point.Y - this.MinY] = point;
                }
                else
                {
                    RasterCell previous = null;
                    RasterCell current = this.rows[point.Y - this.MinY];

                    while (current != null && current.X < point.X)
                    {
                        previous = current;
                        current = current.NextInRow;
                    }

                    if (previous == null)
                    {
                        // Insert point to head of the list.
                        point.NextInRow = current;
                        this.rows[point.Y - this.MinY] = point;
                    }
                    else
                    {
                        // Insert point into the list.
                        previous.NextInRow = point;
                        point.NextInRow = current;
                    }
                }

                point = point.NextCommitted;
            }

            this.sorted = true;
        }

        internal int GeneratePartition(uint address)
        {
            return 0;
        }

        /// <summary>
        /// Returns the head of that row's X-ordered list, linked by NextInRow, or null for an empty
        /// row.
        /// </summary>
        internal RasterCell RowCells(uint row)
        {
            // Valid only after SortCells, and row must lie between the minimum and maximum
            // row.
            return this.rows[(int)row - this.MinY];
        }
    }
}
