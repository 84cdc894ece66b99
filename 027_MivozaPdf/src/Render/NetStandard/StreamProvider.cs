namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// <para>Vertex list creation for painter's algorithm computation.</para>
    /// Basic algorithm is straight, but optimization for solid areas reuses lines and points.
    /// </summary>
    internal class StreamProvider
    {
        /// <summary>
        /// Cell that takes cover and area until the rasteriser moves to another cell.
        /// </summary>
        private ToolbarResolver address;
        private RasterCellPool previousAddress;
        /// <summary>
        /// Pen position in 24.8 fixed point; shifting right by 8 gives the cell.
        /// </summary>
        private int outputMap;
        private int containerSet;
        /// <summary>
        /// Bounds of cells reached: min x, min y, max x, max y. Minimums start at int.MaxValue and
        /// maximums at int.MinValue, so the first cell sets all four.
        /// </summary>
        internal int variableEnabled;
        internal int parentContainer;
        internal int idHandle;
        internal int parentWindow;
        /// <summary>
        /// True once RebuildPath has bucketed the cells by row.
        /// </summary>
        private bool parentUrl;
        private ToolbarResolver uriList;
        /// <summary>
        /// Sentinel head of the committed cell chain; uriList is its tail.
        /// </summary>
        private ToolbarResolver versionCount;
        /// <summary>
        /// Heads of per-row lists sorted by x, indexed by row minus the minimum row.
        /// </summary>
        private ToolbarResolver[] sessionEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamProvider"/> class.
        /// </summary>
        /// <param name="address">Reuses vertex list.</param>
        internal StreamProvider(RasterCellPool address)
        {
            this.versionCount = new ToolbarResolver(32767, 32767, 0, 0);
            this.uriList = this.versionCount;
            this.sessionEnabled = null;
            this.previousAddress = address;

            // Start cell at (32767, 32767) with no cover or area. It is empty, so BuildNetwork
            // never commits it.
            this.address = address.Add(32767, 32767, 0, 0);

            this.outputMap = 0;
            this.containerSet = 0;

            this.variableEnabled = int.MaxValue;
            this.parentContainer = int.MaxValue;

            this.idHandle = int.MinValue;
            this.parentWindow = int.MinValue;

            this.parentUrl = false;
        }

        internal StreamProvider(StreamProvider address)
        {

        }

        internal bool OrderStream
        {
            get
            {
                return this.parentUrl;
            }
        }

        internal bool FreeSelection
        {
            get
            {
                return this.variableEnabled != int.MaxValue;
            }
        }

        internal ToolbarResolver EditProcess
        {
            get
            {
                return this.versionCount.idHandle;
            }
        }

        private void ProcessSymbol(int address, int previousAddress)
        {
            // A move within the same cell keeps adding to it. Cells are never merged, so coming
            // back to an earlier cell creates a second cell with the same coordinates.
            if (this.address.address != address || this.address.previousAddress != previousAddress)
            {
                this.BuildNetwork();
                this.address = this.previousAddress.Add(address, previousAddress, 0, 0);

                if (address < this.variableEnabled) { this.variableEnabled = address; }
                if (address > this.idHandle) { this.idHandle = address; }

                if (previousAddress < this.parentContainer) { this.parentContainer = previousAddress; }
                if (previousAddress > this.parentWindow) { this.parentWindow = previousAddress; }
            }
        }

        private void BuildNetwork()
        {
            // Empty cells are not chained, but their pool node stays used.
            if (this.address != this.uriList && (this.address.containerSet != 0 || this.address.outputMap != 0))
            {
                this.uriList.idHandle = this.address;
                this.uriList = this.address;
            }
        }

        /// <summary>
        /// Adds a segment that lies inside one row. address is the row, previousAddress and
        /// containerSet are the x ends in 24.8, and outputMap and variableEnabled are the y
        /// fractions 0..256 within the row.
        /// </summary>
        private void SortQueue(int address, int previousAddress, int outputMap, int containerSet, int variableEnabled)
        {
            int cellX1 = previousAddress >> 8;
            int cellX2 = containerSet >> 8;
            int fracX1 = previousAddress & 0xFF;
            int fracX2 = containerSet & 0xFF;

            if (outputMap == variableEnabled)
            {
                this.ProcessSymbol(cellX2, address);
            }

            else if (cellX1 == cellX2)
            {
                // For a single cell, cover is dy and area is (fx1 + fx2) * dy. With fx1 = 64, fx2
                // = 192 and dy = 256 that gives cover 256 and area 65536.
                int delta = variableEnabled - outputMap;
                this.address.UpdateAction(delta, (fracX1 + fracX2) * delta);
            }
            else
            {
                // Set integer multiple numerator and denumiter to min possible size.
                // Linear interpolation will be used for X coordinate.
                int product = (0x100 - fracX1) * (variableEnabled - outputMap);
                // first is the x fraction of the exit edge: 256 going right, 0 going left.
                int first = 0x100;
                int deltaX;
                int step = 1;
                deltaX = containerSet - previousAddress;

                if (deltaX < 0)
                {
                    product = fracX1 * (variableEnabled - outputMap);
                    first = 0x00;
                    step = -1;
                    deltaX = -deltaX;
                }

                // dy spent in the first cell is the x distance to its exit edge times dy / dx.
                // With fx1 = 128, dx = 512 and dy = 256 this is 128 * 256 / 512 = 64.
                int delta = product / deltaX;
                int remainder = product % deltaX;

                // Fix division for negative numbers.
                if (remainder < 0)
                {
                    // Turns truncating division into floor division, so the remainder stays within
                    // 0..deltaX - 1 when dy is negative.
                    delta--;
                    remainder += deltaX;
                }

                this.address.UpdateAction(delta, (fracX1 + first) * delta);

                cellX1 += step;
                this.ProcessSymbol(cellX1, address);

                outputMap += delta;

                if (cellX1 != cellX2)
                {
                    // outputMap has already moved by delta, so this is 256 times the whole dy, and
                    // lift is the dy per fully crossed cell.
                    product = 0x100 * (variableEnabled - outputMap + delta);
                    int lift = product / deltaX;
                    int rem = product % deltaX;
                    if (rem < 0)
                    {
                        lift--;
                        rem += deltaX;
                    }

                    // Biasing by -deltaX lets a sign test decide when the carried fractions add
                    // one more unit.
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

                        // A fully crossed cell spans x fractions 0 to 256, so its area factor is
                        // 256.
                        this.address.UpdateAction(delta, 0x100 * delta);
                        outputMap += delta;

                        cellX1 += step;
                        this.ProcessSymbol(cellX1, address);
                    }
                }

                // The last cell takes the rest of dy, so the cover always totals exactly dy. Its
                // area runs from the entry edge to fx2.
                delta = variableEnabled - outputMap;
                this.address.UpdateAction(delta, (fracX2 + 0x100 - first) * delta);
            }
        }

        private void JoinEmulator(int address, int previousAddress, int outputMap, int containerSet)
        {
            // 0x400000 is 16384 pixels in 24.8 fixed point.
            int limit = 0x400000;
            int deltaX = outputMap - address;

            if (deltaX >= limit || deltaX <= -limit)
            {
                int midX = (address + outputMap) >> 1;
                int midY = (previousAddress + containerSet) >> 1;
                this.JoinEmulator(address, previousAddress, midX, midY);
                this.JoinEmulator(midX, midY, outputMap, containerSet);
                return;
            }

            int deltaY = containerSet - previousAddress;
            int row = previousAddress >> 8;
            int lastRow = containerSet >> 8;
            int fracY1 = previousAddress & 0xFF;
            int fracY2 = containerSet & 0xFF;

            if (row == lastRow)
            {
                this.SortQueue(row, address, fracY1, outputMap, fracY2);
            }
            else
            {
                int step = 1;

                if (deltaX == 0)
                {
                    // Vertical line.
                    int column = address >> 8;
                    // Shift binds looser than subtraction, so this is twice the x fraction, which
                    // equals fx1 + fx2 for a vertical line.
                    int twoFracX = address - (column << 8) << 1;

                    int first = 0x100;
                    if (deltaY < 0)
                    {
                        first = 0x00;
                        step = -1;
                    }

                    // First-row cover runs from fracY1 to the exit edge: from fraction 64 it is
                    // 256 - 64 = 192 with y rising, or 0 - 64 = -64 with y falling.
                    int delta = first - fracY1;
                    this.address.UpdateAction(delta, twoFracX * delta);

                    row += step;
                    this.ProcessSymbol(column, row);

                    // Full rows add +256 when y rises and -256 when it falls.
                    delta = first + first - 0x100;
                    int area = twoFracX * delta;
                    while (row != lastRow)
                    {
                        // Each row's cell was just taken fresh with zero cover and area, so
                        // setting the values equals adding them.
                        this.address.ExitActivity(delta, area);
                        row += step;
                        this.ProcessSymbol(column, row);
                    }

                    delta = fracY2 - 0x100 + first;
                    this.address.UpdateAction(delta, twoFracX * delta);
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

                    // x advance inside the first row: the y distance to the exit edge times dx /
                    // dy, floored.
                    int delta = product / deltaY;
                    int remainder = product % deltaY;
                    if (remainder < 0)
                    {
                        delta--; // Fix division for negative numbers.
                        remainder += deltaY;
                    }

                    // === Points on first row.
                    int x = address + delta;
                    this.SortQueue(row, address, fracY1, x, first);

                    // === Points in line interior.

                    row += step;
                    // Moves to the cell where the line enters the next row, so the next piece is
                    // added there.
                    this.ProcessSymbol(x >> 8, row);

                    if (row != lastRow)
                    {
                        product = 0x100 * deltaX;
                        // lift is the x advance per full row, 256 * dx / dy; the carried remainder
                        // makes the advances sum exactly to dx.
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
                            // Interior rows run from the entry edge 256 - first to the exit edge
                            // first.
                            this.SortQueue(row, x, 0x100 - first, nextX, first);
                            x = nextX;

                            row += step;
                            this.ProcessSymbol(x >> 8, row);
                        }
                    }

                    // === Points on last row.
                    this.SortQueue(row, x, 0x100 - first, outputMap, fracY2);
                }
            }
        }

        /// <summary>
        /// Clears cells, bounds and row lists. The pool is not rewound, so the new start cell is
        /// the next pool node.
        /// </summary>
        internal void ExitServer()
        {
            this.versionCount.idHandle = null;
            this.uriList = this.versionCount;
            this.sessionEnabled = null;

            this.address = this.previousAddress.Add(32767, 32767, 0, 0);
            this.outputMap = 0;
            this.containerSet = 0;
            this.variableEnabled = int.MaxValue;
            this.parentContainer = int.MaxValue;
            this.idHandle = -int.MaxValue;
            this.parentWindow = -int.MaxValue;
            this.parentUrl = false;
        }

        internal void RebuildTextFile(int address, int previousAddress)
        {
            // A move after sorting starts a new path and drops the old cells.
            if (this.parentUrl)
            {
                this.ExitServer();
            }

            this.ProcessSymbol(address >> 8, previousAddress >> 8);
            this.outputMap = address;
            this.containerSet = previousAddress;
        }

        internal void AttachMemory(int address, int previousAddress)
        {
            // Add filled points and for new segment.
            this.JoinEmulator(this.outputMap, this.containerSet, address, previousAddress);
            this.outputMap = address;
            this.containerSet = previousAddress;

            // New cells make an earlier sort stale.
            this.parentUrl = false;
        }

        internal void RebuildPath()
        {
            if (this.parentUrl)
            {
                return;
            }

            // Commits the last cell, which no later move has pushed into the chain.
            this.BuildNetwork();

            if (this.versionCount.idHandle == null)
            {
                return;
            }

            // Bounds that span both negative and positive rows are not bucketed; the path stays
            // unsorted.
            if (this.parentWindow > 0 && this.parentContainer < 0)
            {
                return;
            }

            int rowCount;
            // One list per row from min to max row inclusive, so rows 3..7 give 5 lists.
            rowCount = this.parentWindow - this.parentContainer + 1;
            this.sessionEnabled = new ToolbarResolver[rowCount];

            // Intersections cache list is sorted by X.
            ToolbarResolver point = this.versionCount.idHandle;
            while (point != null)
            {
                if (this.sessionEnabled[point.previousAddress - this.parentContainer] == null)
                {
                    // Create segment list and add point to list of apropriate segment.
                    point.variableEnabled = null;
                    this.sessionEnabled[point.previousAddress - this.parentContainer] = point;
                }
                else
                {
                    ToolbarResolver previous = null;
                    ToolbarResolver current = this.sessionEnabled[point.previousAddress - this.parentContainer];

                    // Inserts before the first cell whose x is not smaller, which keeps each row
                    // ascending by x; a cell whose x is already present goes ahead of the earlier
                    // ones.
                    while (current != null && current.address < point.address)
                    {
                        previous = current;
                        current = current.variableEnabled;
                    }

                    if (previous == null)
                    {
                        // Insert point to head of the list.
                        point.variableEnabled = current;
                        this.sessionEnabled[point.previousAddress - this.parentContainer] = point;
                    }
                    else
                    {
                        // Insert point into the list.
                        previous.variableEnabled = point;
                        point.variableEnabled = current;
                    }
                }

                point = point.idHandle;
            }

            this.parentUrl = true;
        }

        internal int GeneratePartition(uint address)
        {
            return 0;
        }

        internal ToolbarResolver QuoteOptions(uint address)
        {
            // Valid only after RebuildPath, and address must lie between the minimum and maximum
            // row.
            return this.sessionEnabled[address - this.parentContainer];
        }
    }
}
