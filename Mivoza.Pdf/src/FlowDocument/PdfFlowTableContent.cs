/*
 * Lays out a table of rows and columns inside a flowing document, breaks it across several areas
 * and draws it onto PDF pages. ResetLayout copies the caller's rows into a working list, seeds row
 * heights and builds a cell map. The map records which column slots each row's own cells fill and
 * which are covered by row or column spans. Each LayoutContent call then lays out the header table
 * if it has rows, resolves column widths and row heights, and fits rows starting after the
 * previous pass's last row. When a row overflows while space remains, it splits that row or the
 * spans crossing it. DrawContent paints the rows of the latest pass, while SplitContent and
 * GetContentHeight reuse a single pass to cut the table in two or to measure it; the split helpers
 * keep the working list, heights, cell map and span table index-aligned as they insert rows.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// An instance is either a body table, whose public constructors give it a header table, or
    /// that header table, which has a parent table and no header of its own. The header shares the
    /// body's column array and also raises the parent's cell draw events.
    /// </summary>
    public class PdfFlowTableContent : PdfFlowContent
    {
        /// <summary>
        /// Orders span records by ascending column, so SplitSpannedCells can match the i-th span it
        /// cuts in a row with the i-th anchor slot counted from the left.
        /// </summary>
        private class SpanInfoColumnComparer : IComparer<SpanInfo>
        {
            public int Compare(SpanInfo x, SpanInfo y)
            {
                if (x.column < y.column)
                {
                    return -1;
                }
                else if (x.column > y.column)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Position and measured size of a cell that covers more than one slot. row and column
        /// index its top-left slot in the layout rows; BuildCellMap clips rowSpan and colSpan to
        /// the table's edges, and ComputeRowHeights fills in width and height.
        /// </summary>
        private class SpanInfo
        {
            internal PdfFlowTableCell cell;
            internal int row;
            internal int column;
            internal int rowSpan;
            internal int colSpan;
            internal double width;
            internal double height;
        }

        /// <summary>
        /// Set only on a header table and points to the table that owns it; DrawContent then raises
        /// that table's cell draw events as well.
        /// </summary>
        private PdfFlowTableContent parentTable;
        private EventHandler<PdfFlowTableCellDrawEventArgs> beforeCellDraw;
        private EventHandler<PdfFlowTableCellDrawEventArgs> afterCellDraw;
        private PdfFlowTableColumn[] columns;
        /// <summary>
        /// Working copy of rows for the current layout. Row and span splits replace entries with
        /// upper parts and insert extra rows, while rows keeps what the caller added; rowHeights
        /// and cellMap must stay index-aligned with this list.
        /// </summary>
        private PdfFlowTableRowCollection layoutRows;
        private double[] columnWidths;
        /// <summary>
        /// Height of each entry of layoutRows. It starts at the row's MinHeight and
        /// ComputeRowHeights raises it until the row's cells fit.
        /// </summary>
        private double[] rowHeights;
        /// <summary>
        /// One byte array per layout row, one byte per column: 0 is a slot taken by the row's own
        /// next cell, 1 a slot covered by a span, 2 the top-left slot of a span. GetCellAt counts
        /// the slots that are not 1 to turn a column into an index in the row's Cells.
        /// </summary>
        private List<byte[]> cellMap;
        /// <summary>
        /// Span cells keyed by the cell, with their layout position. BuildCellMap fills it, and
        /// SplitSpannedCells swaps in a new dictionary when it cuts spans.
        /// </summary>
        private Dictionary<PdfFlowTableCell, SpanInfo> spanCells;
        /// <summary>
        /// Holds the header rows. It is null on a header table, and also when only the protected
        /// constructor has run.
        /// </summary>
        private PdfFlowTableContent headerTable;
        private PdfFlowTableRowCollection rows;
        private double minRowHeight;
        private PdfFlowTableCell defaultCell;
        private PdfPen border;
        /// <summary>
        /// Passes since ResetLayout. Above zero, the pass continues an earlier one, so top margins
        /// are not counted again.
        /// </summary>
        private int layoutPassCount;
        /// <summary>
        /// Consecutive passes that placed nothing. LayoutContent clears it on success, but
        /// ResetLayout does not, so repeated failures across SplitContent calls still reach the
        /// exception in LayoutContent.
        /// </summary>
        private int failedLayoutCount;
        /// <summary>
        /// First and last index in layoutRows placed by the latest pass, and DrawContent draws
        /// exactly this range. ResetLayout sets lastRowIndex to -1 so the first pass starts at row
        /// 0.
        /// </summary>
        private int firstRowIndex;
        private int lastRowIndex;

        /// <summary>
        /// Rejects a null array, an empty array or any null entry before storing columns. A table
        /// created with no parent builds its header table from the same array and becomes that
        /// header's parent; because the header has a parent, it gets no header of its own.
        /// </summary>
        private PdfFlowTableContent(PdfFlowTableColumn[] columns, PdfFlowTableContent parentTable) : this()
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            if (columns.Length == 0)
            {
                throw new ArgumentOutOfRangeException("columns.Length");
            }

            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i] == null)
                {
                    throw new ArgumentNullException("columns[" + i.ToString() + "]");
                }
            }

            this.columns = columns;
            this.columnWidths = new double[columns.Length];

            if (parentTable == null)
            {
                headerTable = new PdfFlowTableContent(columns, this);
            }

            this.parentTable = parentTable;
        }

        /// <summary>
        /// Shared setup for every constructor: an empty row collection, an empty span table, and a
        /// string default cell whose inner margins are built from 1.0.
        /// </summary>
        protected PdfFlowTableContent()
        {
            rows = new PdfFlowTableRowCollection(this);
            spanCells = new Dictionary<PdfFlowTableCell, SpanInfo>();
            defaultCell = new PdfFlowTableStringCell();
            defaultCell.InnerMargins = new PdfFlowContentMargins(1.0);
            layoutPassCount = 0;
            failedLayoutCount = 0;
        }

        /// <summary>
        /// Builds columnCount columns whose widths are equal percentages of the table width. For 4
        /// columns each Width is 25.0 with WidthIsRelativeToTable set, and ComputeColumnWidths
        /// resolves them later. A count of zero or less throws.
        /// </summary>
        public PdfFlowTableContent(int columnCount) : this()
        {
            if (columnCount <= 0)
            {
                throw new ArgumentOutOfRangeException("columnCount");
            }

            this.columns = new PdfFlowTableColumn[columnCount];

            for (int i = 0; i < columnCount; i++)
            {
                this.columns[i] = new PdfFlowTableColumn();
                this.columns[i].Width = 100.0 / columnCount;
                this.columns[i].WidthIsRelativeToTable = true;
            }

            this.columnWidths = new double[columnCount];
            // The header table gets this same column array, so header cells line up with body
            // cells.
            this.headerTable = new PdfFlowTableContent(this.columns, this);
        }

        public PdfFlowTableContent(PdfFlowTableColumn[] columns) : this(columns, null)
        {
        }

        internal PdfFlowTableContent ParentTable
        {
            get { return this.parentTable; }
        }

        /// <summary>
        /// Adds and removes handlers without a lock. Each attempt combines with, or removes from,
        /// the delegate it last read and publishes the result with Interlocked.CompareExchange.
        /// </summary>
        public event EventHandler<PdfFlowTableCellDrawEventArgs> BeforeCellDraw
        {
            add
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> handler = this.beforeCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> newHandler;

                do
                {
                    newHandler = handler;
                    EventHandler<PdfFlowTableCellDrawEventArgs> newHandler2 = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Combine(newHandler, value);
                    // CompareExchange returns the value it found in the field; if that differs
                    // from newHandler, another thread changed the field first, and the loop
                    // retries from that value.
                    handler = System.Threading.Interlocked.CompareExchange(ref this.beforeCellDraw, newHandler2, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> handler = this.beforeCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> newHandler;

                do
                {
                    newHandler = handler;
                    EventHandler<PdfFlowTableCellDrawEventArgs> newHandler2 = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.beforeCellDraw, newHandler2, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove loop as BeforeCellDraw, for handlers raised after
        /// each cell is drawn.
        /// </summary>
        public event EventHandler<PdfFlowTableCellDrawEventArgs> AfterCellDraw
        {
            add
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> handler = this.afterCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> newHandler;

                do
                {
                    newHandler = handler;
                    EventHandler<PdfFlowTableCellDrawEventArgs> newHandler2 = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Combine(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.afterCellDraw, newHandler2, newHandler);
                }
                while (handler != newHandler);
            }
            remove
            {
                EventHandler<PdfFlowTableCellDrawEventArgs> handler = this.afterCellDraw;
                EventHandler<PdfFlowTableCellDrawEventArgs> newHandler;

                do
                {
                    newHandler = handler;
                    EventHandler<PdfFlowTableCellDrawEventArgs> newHandler2 = (EventHandler<PdfFlowTableCellDrawEventArgs>)Delegate.Remove(newHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.afterCellDraw, newHandler2, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// The header table holds the same array instance; the internal setter replaces the array
        /// on this table only.
        /// </summary>
        public PdfFlowTableColumn[] Columns
        {
            get { return this.columns; }
            internal set { this.columns = value; }
        }

        /// <summary>
        /// Returns the live array, which ComputeColumnWidths overwrites on every pass.
        /// </summary>
        internal double[] ColumnWidths
        {
            get { return this.columnWidths; }
        }

        internal PdfFlowTableContent HeaderTable
        {
            get { return this.headerTable; }
        }

        /// <summary>
        /// Rows of the header table. LayoutContent lays them out, and DrawContent draws them, above
        /// the body rows on every pass.
        /// </summary>
        public PdfFlowTableRowCollection HeaderRows
        {
            get { return this.headerTable.Rows; }
        }

        public PdfFlowTableRowCollection Rows
        {
            get { return this.rows; }
        }

        /// <summary>
        /// Rejects negative values. SplitContent copies this value to both tables it creates.
        /// </summary>
        public double MinRowHeight
        {
            get { return this.minRowHeight; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MinRowHeight");
                }

                this.minRowHeight = value;
            }
        }

        /// <summary>
        /// Template that CreateCell copies. It may be set to null, after which CreateCell throws.
        /// </summary>
        public PdfFlowTableCell DefaultCell
        {
            get { return this.defaultCell; }
            set 
            { 
                this.defaultCell = value; 
            }
        }

        /// <summary>
        /// ResetLayout hands this pen to the header table, and SplitContent gives it to both parts.
        /// </summary>
        public PdfPen Border
        {
            get { return this.border; }
            set { this.border = value; }
        }

        /// <summary>
        /// Builds a new cell of the same kind as DefaultCell and copies its settings. A string cell
        /// takes cellContent.ToString() for any non-null value. An image or form XObject cell takes
        /// cellContent only when it is a PdfImage or PdfFormXObject, and otherwise keeps the
        /// default's content.
        /// </summary>
        public PdfFlowTableCell CreateCell(object cellContent)
        {
            if (this.defaultCell == null)
            {
                throw new PdfInvalidFlowLayoutException("A new cell cannot be created when DefaultCell is null.");
            }

            PdfFlowTableCell cell = null;

            PdfFlowTableStringCell stringCell = this.defaultCell as PdfFlowTableStringCell;

            if (stringCell != null)
            {
                PdfFlowTableStringCell newCell = new PdfFlowTableStringCell();
                newCell.Background = stringCell.Background;
                newCell.Color = stringCell.Color;
                newCell.Content = stringCell.Content;
                newCell.Font = stringCell.Font;
                newCell.HorizontalAlign = stringCell.HorizontalAlign;
                newCell.ContinuationHorizontalAlign = stringCell.ContinuationHorizontalAlign;
                newCell.VerticalAlign = stringCell.VerticalAlign;
                newCell.ContinuationVerticalAlign = stringCell.ContinuationVerticalAlign;
                // Gives the new cell its own margins object instead of the default's instance.
                newCell.InnerMargins = new PdfFlowContentMargins(stringCell.InnerMargins);
                newCell.Multiline = stringCell.Multiline;

                if (cellContent != null)
                {
                    newCell.Content = cellContent.ToString();
                }

                cell = newCell;
            }
            else
            {
                PdfFlowTableImageCell imageCell = this.defaultCell as PdfFlowTableImageCell;

                if (imageCell != null)
                {
                    PdfFlowTableImageCell newCell = new PdfFlowTableImageCell(imageCell);

                    PdfImage image = cellContent as PdfImage;

                    if (image != null)
                    {
                        newCell.Content = image;
                    }

                    cell = newCell;
                }
                else
                {
                    PdfFlowTableFormXObjectCell formXObjectCell = this.defaultCell as PdfFlowTableFormXObjectCell;

                    if (formXObjectCell != null)
                    {
                        PdfFlowTableFormXObjectCell newCell = new PdfFlowTableFormXObjectCell(formXObjectCell);

                        PdfFormXObject formXObject = cellContent as PdfFormXObject;

                        if (formXObject != null)
                        {
                            newCell.Content = formXObject;
                        }

                        cell = newCell;
                    }
                }
            }

            // A fresh Borders object receives each side and its Set flag, so the new cell does not
            // share the default's Borders instance.
            if (this.defaultCell.Borders != null)
            {
                cell.Borders = new PdfFlowContentBorders();
                cell.Borders.Top = this.defaultCell.Borders.Top;
                cell.Borders.TopSet = this.defaultCell.Borders.TopSet;
                cell.Borders.Bottom = this.defaultCell.Borders.Bottom;
                cell.Borders.BottomSet = this.defaultCell.Borders.BottomSet;
                cell.Borders.Left = this.defaultCell.Borders.Left;
                cell.Borders.LeftSet = this.defaultCell.Borders.LeftSet;
                cell.Borders.Right = this.defaultCell.Borders.Right;
                cell.Borders.RightSet = this.defaultCell.Borders.RightSet;
            }

            return cell;
        }

        /// <summary>
        /// Measures the table by laying it out once at this width in a very large height, so every
        /// row fits in one pass, and returns the outer box height. The result is cached per width
        /// in widthForContentHeight. On a cache miss, ResetLayout and the full pass replace the
        /// pass state that any layout in progress was using.
        /// </summary>
        public override double GetContentHeight(double width)
        {
            if (this.widthForContentHeight != width)
            {
                this.widthForContentHeight = width;
                double parentHeight = 0;
                PdfVisualRectangle[] final = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

                this.ResetLayout();

                LayoutContent(0, 0, width, 999999999, final, ref parentHeight);

                // final[2] is the outer box, so the height includes the margins.
                this.contentHeight = final[2].Height;
            }

            return this.contentHeight;
        }

        /// <summary>
        /// Cuts the table to fit width and height using one layout pass. It returns {null, this}
        /// when no row fits and {this, null} when the whole table fits. Otherwise it returns two
        /// new tables: the first holds the placed layout rows with no bottom margins, and the
        /// second holds the rest with no top margins. Both copy this table's styling.
        /// </summary>
        internal override PdfFlowContent[] SplitContent(double width, double height)
        {
            PdfFlowContent[] result = new PdfFlowContent[2];
            double parentHeight = 0.0;
            PdfVisualRectangle[] final = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

            this.ResetLayout();

            int availableSpace = this.LayoutContent(0, 0, width, height, final, ref parentHeight);

            if (availableSpace == -1)
            {
                result[0] = null;
                result[1] = this;
            }
            else if (availableSpace == 0)
            {
                PdfFlowTableContent firstPart = new PdfFlowTableContent(this.columns);
                firstPart.DefaultCell = this.defaultCell;
                firstPart.Background = this.Background;
                firstPart.Border = this.border;
                firstPart.MinRowHeight = this.MinRowHeight;

                if (this.OuterMargins != null)
                {
                    firstPart.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
                    firstPart.OuterMargins.Bottom = 0;
                }

                if (this.InnerMargins != null)
                {
                    firstPart.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
                    firstPart.InnerMargins.Bottom = 0;
                }

                // Rows up to lastRowIndex include the upper parts the pass made by splitting rows
                // or spans; the rows after it begin with the matching lower parts.
                for (int i = 0; i <= this.lastRowIndex; i++)
                {
                    firstPart.Rows.Add(this.layoutRows[i].ComputeRowData());
                }

                PdfFlowTableContent secondPart = new PdfFlowTableContent(this.columns);
                secondPart.DefaultCell = this.defaultCell;
                secondPart.Background = this.Background;
                secondPart.Border = this.border;
                secondPart.MinRowHeight = this.MinRowHeight;

                if (this.OuterMargins != null)
                {
                    secondPart.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
                    secondPart.OuterMargins.Top = 0;
                }

                if (this.InnerMargins != null)
                {
                    secondPart.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
                    secondPart.InnerMargins.Top = 0;
                }

                for (int i = this.lastRowIndex + 1; i < this.layoutRows.Count; i++)
                {
                    secondPart.Rows.Add(this.layoutRows[i].ComputeRowData());
                }

                result[0] = firstPart;
                // Both parts take this table's structure element, so AttachStructureElements on a
                // part reuses it instead of creating a new Table element.
                firstPart.StructureElement = this.structureElement;
                result[1] = secondPart;
                secondPart.StructureElement = this.structureElement;
            }
            else
            {
                result[0] = this;
                result[1] = null;
            }

            return result;
        }

        /// <summary>
        /// Discards earlier layout state. Passes restart at row 0, heights return to each row's
        /// MinHeight, layoutRows is rebuilt from rows, and the cell map and span table are rebuilt.
        /// The header table first takes this table's background and border.
        /// </summary>
        internal override void ResetLayout()
        {
            if (this.headerTable != null)
            {
                if (this.headerTable.Rows.Count > 0)
                {
                    this.headerTable.Background = this.Background;
                    this.headerTable.Border = this.border;
                    this.headerTable.ResetLayout();
                }
            }

            this.layoutPassCount = 0;
            this.firstRowIndex = 0;
            this.lastRowIndex = -1;
            rowHeights = new double[this.rows.Count];

            for (int j = 0; j < rowHeights.Length; j++)
            {
                rowHeights[j] = this.rows[j].MinHeight;
            }

            this.layoutRows = new PdfFlowTableRowCollection(this);

            for (int i = 0; i < this.rows.Count; i++)
            {
                this.layoutRows.Add(this.rows[i]);
            }

            BuildCellMap();
        }

        /// <summary>
        /// Places as many rows as fit in height, starting after the previous pass's last row, and
        /// sets usedHeight. It fills bounds with the content box, the box inside the outer margins
        /// and the outer box. Returns -1 when nothing could be placed, 0 when rows remain for a
        /// later pass, and 1 when the table is finished.
        /// </summary>
        internal override int LayoutContent(double left, double top, double width, double height, PdfVisualRectangle[] bounds, ref double usedHeight)
        {
            double headerHeight = 0;

            double availableHeight = height;

            // The header is laid out again on every pass so it repeats at the top of each area. It
            // gets copies of this table's margins with the bottom side zeroed, and after the first
            // pass the top side too, so the margins surround header and body only once.
            if (this.headerTable != null)
            {
                if (this.headerTable.Rows.Count > 0)
                {
                    this.headerTable.ResetLayout();

                    this.headerTable.OuterMargins = new PdfFlowContentMargins(this.OuterMargins);
                    this.headerTable.OuterMargins.Bottom = 0;

                    this.headerTable.InnerMargins = new PdfFlowContentMargins(this.InnerMargins);
                    this.headerTable.InnerMargins.Bottom = 0;

                    if (this.layoutPassCount > 0)
                    {
                        this.headerTable.OuterMargins.Top = 0;
                        this.headerTable.InnerMargins.Top = 0;
                    }

                    // If the header does not fit completely, the pass fails before any body row is
                    // tried.
                    if (this.headerTable.LayoutContent(left, top, width, height, bounds, ref usedHeight) != 1)
                    {
                        this.failedLayoutCount++;
                        return -1;
                    }

                    // bounds[2] now holds the header's outer box. Its height is taken out of the
                    // body's space and added back to totalUsedHeight after the row loop.
                    availableHeight -= bounds[2].Height;
                    headerHeight = bounds[2].Height;
                }
            }

            // Each pass resumes right after the row where the previous pass stopped; after
            // ResetLayout that is row 0.
            this.firstRowIndex = this.lastRowIndex + 1;

            // Example: width 500 with outer left and right margins of 10 and inner ones of 5
            // leaves 470 for the columns.
            double availableWidth = width - (OuterMargins.Left + OuterMargins.Right) - (InnerMargins.Left + InnerMargins.Right);
            double tableWidth = ComputeColumnWidths(availableWidth);

            // Heights are recomputed from firstRowIndex onward, because earlier passes may have
            // split rows and spans.
            ComputeRowHeights(availableHeight);

            // Top margins are counted only on a first pass without a header. With a header they
            // are already inside headerHeight, and later passes do not repeat them.
            double totalUsedHeight = (OuterMargins.Top + InnerMargins.Top);

            if (this.layoutPassCount > 0 || (this.headerTable != null && this.headerTable.Rows.Count > 0))
            {
                totalUsedHeight = 0;
            }

            int rowIndex = 0;
            double rowHeight = 0;
            int currentRowIndex = 0;
            bool flag = false;
            bool flag2 = false;
            rowIndex = this.firstRowIndex;

            // Adds whole rows until one would end more than 0.001 past availableHeight, then tries
            // to split that row and the spans crossing it, and stops.
            while (rowIndex < layoutRows.Count)
            {
                currentRowIndex = rowIndex;
                rowHeight = rowHeights[rowIndex];

                if ((totalUsedHeight + rowHeight - availableHeight) > 0.001)
                {
                    // The first row of this pass overflows after at least two consecutive calls
                    // returned -1, so the layout throws instead of moving the row on to yet
                    // another area.
                    if (rowIndex == this.firstRowIndex && this.failedLayoutCount > 1)
                    {
                        throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because a row cannot be fitted in the available space.");
                    }

                    double dif = availableHeight - totalUsedHeight;

                    // A row is split only when the space left exceeds its MinHeight. Example: with
                    // 40 left and a MinHeight of 15 the split goes ahead, and the upper part's
                    // height is set to 40 so it fills the area exactly.
                    if (dif > layoutRows[rowIndex].MinHeight)
                    {
                        if (layoutRows[rowIndex].EnableRowSplit)
                        {
                            PdfFlowTableRow[] splitedRows = this.SplitRow(layoutRows[rowIndex], dif);
                            
                            // On success, the upper part replaces the row and the lower part is
                            // inserted after it with height 0; ComputeRowHeights raises that
                            // height on the next pass. The cell map row is copied so both parts
                            // keep the same span coverage. rowIndex moves onto the lower part, so
                            // this pass ends after the upper part.
                            if (splitedRows[0] != null)
                            {
                                rowHeights[rowIndex] = dif;
                                this.DuplicateCellMapRow(rowIndex);
                                this.InsertRowHeight(rowIndex + 1, 0);
                                layoutRows[rowIndex] = splitedRows[0];
                                layoutRows.Insert(rowIndex + 1, splitedRows[1]);
                                totalUsedHeight = availableHeight;
                                flag = true;
                                rowIndex++;
                            }
                        }
                    }

                    // Spans crossing the overflowing row are cut too. After a row split, rowIndex
                    // points at the lower part, so the lower part's MinHeight is the one compared
                    // with the space left.
                    if (layoutRows[rowIndex].MinHeight < dif)
                    {
                        flag2 = this.SplitSpannedCells(currentRowIndex, flag, dif);
                    }

                    // If spans were cut without a row split, the overflowing row now holds their
                    // upper parts and is placed in this pass. Otherwise the pass ends before that
                    // row, or after the upper part of a split row.
                    if (flag2 && !flag)
                    {
                        rowIndex++;
                        break;
                    }

                    break;
                }

                totalUsedHeight += rowHeight;
                rowIndex++;
            }

            totalUsedHeight += headerHeight;

            // No row was placed, so the pass fails and counts toward the limit checked above. An
            // empty table passes this test and finishes with only its margins.
            if (rowIndex == this.firstRowIndex)
            {
                if (this.layoutRows.Count > 0)
                {
                    failedLayoutCount++;
                    return -1;
                }
            }

            // bounds[0] is the content box inside both margins, bounds[1] the box inside the outer
            // margins where the background is drawn, and bounds[2] the outer box. On the first
            // pass the top margins lie inside totalUsedHeight, so they are moved out of the tops
            // and heights of the inner boxes.
            bounds[0].Left = left + OuterMargins.Left + InnerMargins.Left;
            bounds[0].Top = top;
            bounds[0].Width = tableWidth;
            bounds[0].Height = totalUsedHeight;

            if (this.layoutPassCount == 0)
            {
                bounds[0].Top += OuterMargins.Top + InnerMargins.Top;
                bounds[0].Height -= OuterMargins.Top + InnerMargins.Top;
            }

            bounds[1].Left = left + OuterMargins.Left;
            bounds[1].Top = top;
            bounds[1].Width = tableWidth + InnerMargins.Left + InnerMargins.Right;
            bounds[1].Height = totalUsedHeight;

            if (this.layoutPassCount == 0)
            {
                bounds[1].Top += OuterMargins.Top;
                bounds[1].Height -= OuterMargins.Top;
            }

            bounds[2].Left = left;
            bounds[2].Top = top;
            bounds[2].Width = tableWidth + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right;
            bounds[2].Height = totalUsedHeight;

            usedHeight = totalUsedHeight;

            this.layoutPassCount++;
            this.failedLayoutCount = 0;
            // lastRowIndex marks where this pass ended. The next call starts from the row after
            // it, and SplitContent cuts the table at it.
            this.lastRowIndex = rowIndex - 1;

            // Rows remain, so the caller must call again with a new area. Bottom margins are added
            // only on the final pass.
            if (rowIndex < this.layoutRows.Count)
            {
                return 0;
            }
            else
            {
                // Clipping to height keeps the reported size inside the area even when the bottom
                // margins do not fit.
                bounds[1].Height += InnerMargins.Bottom;

                if (bounds[1].Height > height)
                {
                    bounds[1].Height = height;
                }

                bounds[2].Height += (InnerMargins.Bottom + OuterMargins.Bottom);

                if (bounds[2].Height > height)
                {
                    bounds[2].Height = height;
                }

                usedHeight = bounds[2].Height;

                return 1;
            }
        }

        /// <summary>
        /// Paints the area of the latest pass: the background in bounds[1], then the header rows,
        /// then body rows firstRowIndex through lastRowIndex. Each cell raises the before and after
        /// draw events. graphics must be a PdfPageGraphics, and the page passed to events comes
        /// from its container.
        /// </summary>
        internal override void DrawContent(PdfGraphics graphics, double left, double top, double availableWidth, double availableHeight, PdfVisualRectangle[] bounds)
        {
            PdfPage page = (graphics as PdfPageGraphics).GraphicsContainer as PdfPage;

            OnBeforeContentDraw(page, bounds);

            if (Background != null)
            {
                // In a tagged document the background is marked as an artifact, so it stays out of
                // the logical structure.
                if (this.structureElement != null)
                {
                    graphics.BeginArtifactMarkedContent();
                }

                graphics.DrawRectangle(Background, bounds[1].Left, bounds[1].Top, bounds[1].Width, bounds[1].Height);

                if (this.structureElement != null)
                {
                    graphics.EndMarkedContent();
                }
            }

            double headerHeight = 0;

            if (this.headerTable != null)
            {
                if (this.headerTable.Rows.Count > 0)
                {
                    // The header is drawn with the same bounds, so its rows start at the content
                    // top. Body rows start below the header's height minus its margins.
                    this.headerTable.DrawContent(graphics, left, top, availableWidth, availableHeight, bounds);
                    headerHeight = this.headerTable.GetContentHeight(availableWidth, true);
                    headerHeight = headerHeight - this.headerTable.OuterMargins.Top - this.headerTable.OuterMargins.Bottom - this.headerTable.InnerMargins.Top - this.headerTable.InnerMargins.Bottom;
                }
            }

            PdfFlowTableCell cell = null;
            double startY = bounds[0].Top + headerHeight;
            double height = 0;

            for (int i = this.firstRowIndex; i <= this.lastRowIndex; i++)
            {
                double startX = bounds[0].Left;
                height = rowHeights[i];

                for (int j = 0; j < columns.Length; j++)
                {
                    // Slots covered by a span return null and are skipped. startX still advances
                    // by one column width per slot, so the next cell lands in the right column.
                    cell = this.GetCellAt(i, j);

                    if (cell != null)
                    {
                        double width = this.columnWidths[j];
                        double cellHeight = height;

                        // A span cell draws over its whole block, using the width and height
                        // recorded by ComputeRowHeights or SplitSpannedCells.
                        if (this.spanCells.ContainsKey(cell))
                        {
                            SpanInfo argument = this.spanCells[cell];
                            width = argument.width;
                            cellHeight = argument.height;
                        }

                        if (this.beforeCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs cellArgs = new PdfFlowTableCellDrawEventArgs(page, cell);
                            cellArgs.CellBounds = new PdfVisualRectangle(startX, startY, width, cellHeight);
                            this.beforeCellDraw(this, cellArgs);
                        }

                        // On a header table the owning table's handlers also run, with the header
                        // table as the sender.
                        if (this.parentTable != null && this.parentTable.beforeCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs cellArgs = new PdfFlowTableCellDrawEventArgs(page, cell);
                            cellArgs.CellBounds = new PdfVisualRectangle(startX, startY, width, cellHeight);
                            this.parentTable.beforeCellDraw(this, cellArgs);
                        }
                        
                        cell.Draw(graphics, j, startX, startY, width, cellHeight);

                        if (this.afterCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs cellArgs = new PdfFlowTableCellDrawEventArgs(page, cell);
                            cellArgs.CellBounds = new PdfVisualRectangle(startX, startY, width, cellHeight);
                            this.afterCellDraw(this, cellArgs);
                        }

                        if (this.parentTable != null && this.parentTable.afterCellDraw != null)
                        {
                            PdfFlowTableCellDrawEventArgs cellArgs = new PdfFlowTableCellDrawEventArgs(page, cell);
                            cellArgs.CellBounds = new PdfVisualRectangle(startX, startY, width, cellHeight);
                            this.parentTable.afterCellDraw(this, cellArgs);
                        }
                    }

                    startX += this.columnWidths[j];
                }

                startY += height;
            }

            OnAfterContentDraw(((graphics as PdfPageGraphics).GraphicsContainer as PdfPage), bounds);
        }

        /// <summary>
        /// Rebuilds cellMap and spanCells from rows. A cell covering more than one slot is placed
        /// at the j-th slot of its row that earlier spans leave uncovered, where j is the cell's
        /// index in the row's Cells. Its block is clipped to the table and recorded only if every
        /// slot in it is still 0.
        /// </summary>
        private void BuildCellMap()
        {
            this.spanCells.Clear();
            this.cellMap = new List<byte[]>();

            for (int i = 0; i < this.rows.Count; i++)
            {
                this.cellMap.Add(new byte[this.columns.Length]);
            }

            bool flag = false;

            for (int i = 0; i < this.rows.Count; i++)
            {
                PdfFlowTableRow row = this.rows[i];

                for (int j = 0; j < row.Cells.Count; j++)
                {
                    PdfFlowTableCell cell = row.Cells[j];

                    if (cell.ColSpan > 1 || cell.RowSpan > 1)
                    {
                        int startCol = -1;
                        int hit = -1;

                        for (int k = 0; k < this.columns.Length; k++)
                        {
                            // Example: if a row's map is [2, 1, 0] because a two-column span sits
                            // in front, the cell at index 1 maps to column 2, because column 1 is
                            // skipped as covered.
                            if (this.cellMap[i][k] != 1)
                            {
                                hit++;

                                if (hit == j)
                                {
                                    startCol = k;
                                    break;
                                }
                            }
                        }

                        if (startCol >= 0)
                        {
                            // Example: in a table of 5 rows, a cell at row 3 with RowSpan 4 is
                            // clipped to end at 5, so it covers 2 rows.
                            int rowSpanEndIndex = Math.Min(this.rows.Count, i + (int)cell.RowSpan);
                            int colSpanEndIndex = Math.Min(this.columns.Length, startCol + (int)cell.ColSpan);

                            if ((rowSpanEndIndex - i > 1) || (colSpanEndIndex - startCol > 1))
                            {
                                // Any nonzero slot in the block means another span already covers
                                // it, and this cell's span is then not recorded.
                                flag = false;

                                for (int k = i; k < rowSpanEndIndex && !flag; k++)
                                {
                                    for (int l = startCol; l < colSpanEndIndex && !flag; l++)
                                    {
                                        flag = this.cellMap[k][l] != 0;
                                    }
                                }

                                if (!flag)
                                {
                                    for (int k = i; k < rowSpanEndIndex; k++)
                                    {
                                        for (int l = startCol; l < colSpanEndIndex; l++)
                                        {
                                            this.cellMap[k][l] = 1;
                                        }
                                    }

                                    // The top-left slot is marked 2 so it still counts as the
                                    // cell's position in its own row. GetCellAt skips the other
                                    // covered slots, which stay at 1.
                                    this.cellMap[i][startCol] = 2;

                                    SpanInfo argument = new SpanInfo();
                                    argument.cell = cell;
                                    argument.row = i;
                                    argument.column = startCol;
                                    argument.rowSpan = rowSpanEndIndex - i;
                                    argument.colSpan = (colSpanEndIndex - startCol);
                                    this.spanCells[cell] = argument;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves columnWidths for the given table width: absolute widths first, then percentages
        /// of tableWidth, then an equal share of what is left for each column whose Width is 0.
        /// Throws when the absolute widths exceed tableWidth, or when absolute and relative widths
        /// together exceed it by more than 0.1. Example: 500 with columns of 100 absolute, 20
        /// percent and 0 gives 100, 100 and 300, and returns 200.
        /// </summary>
        private double ComputeColumnWidths(double tableWidth)
        {
            double totalSpecifiedWidth = 0;
            double numberOfDefault = 0;

            for (int i = 0; i < this.columns.Length; i++)
            {
                if (this.columns[i].WidthIsRelativeToTable == false)
                {
                    columnWidths[i] = this.columns[i].Width;
                    totalSpecifiedWidth += columnWidths[i];
                }

                if (this.columns[i].Width == 0)
                {
                    numberOfDefault += 1;
                }
            }

            if (totalSpecifiedWidth > tableWidth)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            double finalWidth = totalSpecifiedWidth;

            for (int i = 0; i < this.columns.Length; i++)
            {
                if (this.columns[i].WidthIsRelativeToTable)
                {
                    columnWidths[i] = (tableWidth * this.columns[i].Width) / 100.0;
                    finalWidth += columnWidths[i];
                }
            }

            if (finalWidth - tableWidth > 0.1)
            {
                throw new PdfInvalidFlowLayoutException("Table layout cannot be performed because the column widths are larger than table width.");
            }

            if (numberOfDefault > 0)
            {
                double avg = (tableWidth - finalWidth) / numberOfDefault;

                for (int i = 0; i < this.columns.Length; i++)
                {
                    if (this.columns[i].Width == 0)
                    {
                        columnWidths[i] = avg;
                    }
                }
            }

            return finalWidth;
        }

        /// <summary>
        /// Sets rowHeights from firstRowIndex onward. Each row starts at its MinHeight and rises to
        /// its tallest cell, measured at the summed width of the columns that cell covers. Span
        /// cells get their width and a first height here, and a span over several rows raises no
        /// single row. The second loop then settles each span against its rows.
        /// </summary>
        private void ComputeRowHeights(double availableHeight)
        {
            SpanInfo arg = null;

            for (int i = this.firstRowIndex; i < this.layoutRows.Count; i++)
            {
                this.rowHeights[i] = this.layoutRows[i].MinHeight;
            }

            for (int i = this.firstRowIndex; i < this.layoutRows.Count; i++)
            {
                double rowHeight = this.rowHeights[i];
                double cellHeight = 0;

                for (int j = 0; j < this.columns.Length; j++)
                {
                    PdfFlowTableCell cell = this.GetCellAt(i, j);

                    if (cell != null)
                    {
                        double width = 0;

                        int colSpanIndex = Math.Min(j + (int)cell.ColSpan, this.columns.Length);

                        for (int x = j; x < colSpanIndex; x++)
                        {
                            width += this.columnWidths[x];
                        }

                        cellHeight = cell.GetCellHeight(width);

                        if (this.spanCells.ContainsKey(cell))
                        {
                            arg = this.spanCells[cell];
                            arg.width = width;
                            arg.height = 0;
                            int rowSpanIndex = Math.Min(i + (int)cell.RowSpan, this.layoutRows.Count);

                            for (int x = i; x < rowSpanIndex; x++)
                            {
                                arg.height += this.rowHeights[x];
                            }

                            if (arg.height < cellHeight)
                            {
                                arg.height = cellHeight;
                            }

                            // A multi-row span is left to the second loop, so its height is spread
                            // over its rows instead of being forced into the first one.
                            if (arg.rowSpan > 1)
                            {
                                cellHeight = 0;
                            }
                        }
                    }

                    if (cellHeight > rowHeight)
                    {
                        rowHeight = cellHeight;
                    }
                }

                if (rowHeight > rowHeights[i])
                {
                    this.rowHeights[i] = rowHeight;
                }
            }

            double totalHeight = 0;

            // Example: a span over rows of 20 and 30 whose content needs 70 adds 20 to its last
            // row, making it 50. If the rows already total more than the span, the span takes that
            // total so it fills its block.
            foreach (KeyValuePair<PdfFlowTableCell, SpanInfo> item in this.spanCells)
            {
                arg = item.Value;
                totalHeight = 0;

                for (int i = arg.row; i < (arg.row + arg.rowSpan); i++)
                {
                    totalHeight += this.rowHeights[i];
                }

                if (arg.height < totalHeight)
                {
                    arg.height = totalHeight;
                }
                else
                {
                    this.rowHeights[arg.row + arg.rowSpan - 1] += (arg.height - totalHeight);
                }
            }
        }

        /// <summary>
        /// Grows rowHeights by one entry at index and shifts later entries down. For example, [10,
        /// 20, 30] with index 1 and height 0 becomes [10, 0, 20, 30]. Callers insert into
        /// layoutRows at the same index to keep the two aligned.
        /// </summary>
        private void InsertRowHeight(int index, double height)
        {
            double[] newRowHeights = new double[this.rowHeights.Length + 1];
            Array.Copy(this.rowHeights, 0, newRowHeights, 0, index);
            Array.Copy(this.rowHeights, index, newRowHeights, index + 1, rowHeights.Length - index);
            newRowHeights[index] = height;
            this.rowHeights = newRowHeights;
        }

        /// <summary>
        /// Inserts a copy of cellMap row index after it, so a row inserted at index + 1 in
        /// layoutRows starts with the same span coverage.
        /// </summary>
        private void DuplicateCellMapRow(int index)
        {
            byte[] row = new byte[this.columns.Length];
            Array.Copy(this.cellMap[index], row, row.Length);
            this.cellMap.Insert(index + 1, row);
        }

        /// <summary>
        /// Works on the cellMap row after index, which DuplicateCellMapRow copied from a cut row.
        /// In each run of 1s that starts the row or follows a 0, it marks the first slot as 2
        /// unless a 2 came first; these become anchors for the lower parts of cut spans. Example:
        /// [1, 1, 0, 1] becomes [2, 1, 0, 2], and [2, 1, 0] stays as it is.
        /// </summary>
        private void MarkSplitSpanCells(int index)
        {
            byte[] row = this.cellMap[index + 1];
            bool flag = true;

            for (int i = 0; i < row.Length; i++)
            {
                if (row[i] == 2)
                {
                    flag = false;
                }

                if (row[i] == 1 && flag)
                {
                    row[i] = 2;
                    flag = false;
                }

                if (row[i] == 0)
                {
                    flag = true;
                }
            }
        }

        /// <summary>
        /// Cuts each span crossing rowIndex into an upper part ending at rowIndex and a lower part
        /// starting at rowIndex + 1, then rebuilds spanCells around them. rowSplit tells whether
        /// LayoutContent already split the row; if not, the first cut inserts an empty row after
        /// rowIndex to receive lower parts. Returns true when a row was split or inserted.
        /// </summary>
        private bool SplitSpannedCells(int rowIndex, bool rowSplit, double availableHeight)
        {
            bool flag = rowSplit;
            Dictionary<PdfFlowTableCell, SpanInfo> dictionary = new Dictionary<PdfFlowTableCell, SpanInfo>();
            List<SpanInfo> list = new List<SpanInfo>();

            foreach (KeyValuePair<PdfFlowTableCell, SpanInfo> item in this.spanCells)
            {
                KeyValuePair<PdfFlowTableCell, SpanInfo> keyValuePair = item;
                SpanInfo value = item.Value;

                // A span that ends at rowIndex but starts above it is kept whole when the row was
                // not split, and every other span crossing the row is queued for cutting. Spans
                // elsewhere are kept; those starting below rowIndex move down one row when
                // LayoutContent inserted a split part.
                if (value.row <= rowIndex && rowIndex < value.row + value.rowSpan)
                {
                    if ((rowIndex == value.row + value.rowSpan - 1) && rowIndex != value.row && rowSplit == false)
                    {
                        dictionary[keyValuePair.Key] = keyValuePair.Value;
                    }
                    else
                    {
                        list.Add(value);
                    }
                }
                else
                {
                    if (value.row > rowIndex && rowSplit)
                    {
                        value.row++;
                    }

                    dictionary[keyValuePair.Key] = keyValuePair.Value;
                }
            }

            // Sorting by column lets the i-th queued span be matched with the i-th anchor slot
            // from the left in the duplicated map row.
            list.Sort(new SpanInfoColumnComparer());

            for (int i = 0; i < list.Count; i++)
            {
                SpanInfo positionItem = list[i];

                if (positionItem.row <= rowIndex && rowIndex < positionItem.row + positionItem.rowSpan)
                {
                    double totalHeight = 0;

                    // The upper part's height is the sum of the span's rows up to and including
                    // rowIndex. When the row was split, rowIndex already holds the height that
                    // fits; otherwise the sum is capped at availableHeight.
                    for (int k = positionItem.row; k <= rowIndex; k++)
                    {
                        totalHeight += this.rowHeights[k];
                    }

                    if (rowSplit == false && totalHeight > availableHeight)
                    {
                        totalHeight = availableHeight;
                    }

                    PdfFlowTableCell[] cellSet = positionItem.cell.Split(positionItem.width, totalHeight);

                    // If the cell produced no usable upper part and the row is not split, the span
                    // stays whole. When the row is split, an empty clone of the cell stands in as the
                    // upper part.
                    if (cellSet[0] == null || cellSet[0].IsEmpty)
                    {
                        if (rowSplit == false)
                        {
                            dictionary[positionItem.cell] = positionItem;
                            continue;
                        }

                        cellSet[0] = positionItem.cell.CreateEmptyClone();
                    }

                    SpanInfo newPositionItem1 = new SpanInfo();
                    newPositionItem1.cell = cellSet[0];
                    newPositionItem1.column = positionItem.column;
                    newPositionItem1.colSpan = positionItem.colSpan;
                    newPositionItem1.row = positionItem.row;
                    // Example: a span starting at row 2 with rowSpan 3, cut at row 3, gives an
                    // upper part over rows 2 and 3 and a lower part at row 4 with rowSpan 1. When
                    // the row was split the lower part's rowSpan rises to 2, so it also covers the
                    // split row's lower part.
                    newPositionItem1.rowSpan = (rowIndex - positionItem.row) + 1;
                    newPositionItem1.width = positionItem.width;
                    newPositionItem1.height = totalHeight;
                    newPositionItem1.cell.ColSpan = (uint)newPositionItem1.colSpan;
                    newPositionItem1.cell.RowSpan = (uint)newPositionItem1.rowSpan;
                    SpanInfo newPositionItem2 = new SpanInfo();
                    newPositionItem2.cell = cellSet[1];
                    newPositionItem2.column = positionItem.column;
                    newPositionItem2.colSpan = positionItem.colSpan;
                    newPositionItem2.row = rowIndex + 1;
                    newPositionItem2.rowSpan = (positionItem.rowSpan - newPositionItem1.rowSpan);

                    // A lower part always covers at least one row. When the cut falls on the
                    // span's last row, the lower part gets only the row after it.
                    if (rowSplit || newPositionItem2.rowSpan == 0)
                    {
                        newPositionItem2.rowSpan += 1;
                    }

                    newPositionItem2.width = positionItem.width;
                    newPositionItem2.height = positionItem.height - totalHeight;
                    newPositionItem2.cell.ColSpan = (uint)newPositionItem2.colSpan;
                    newPositionItem2.cell.RowSpan = (uint)newPositionItem2.rowSpan;
                    dictionary[cellSet[0]] = newPositionItem1;
                    dictionary[cellSet[1]] = newPositionItem2;

                    // The first span cut in an unsplit row inserts the receiving row. The current
                    // row's height becomes the upper part's height, then a copied map row, a zero
                    // height and a new empty row are added after it. The new row receives the
                    // current row's cells except the span cell being cut.
                    if (rowSplit == false && flag == false)
                    {
                        flag = true;
                        this.rowHeights[rowIndex] = totalHeight;
                        DuplicateCellMapRow(rowIndex);
                        this.InsertRowHeight(rowIndex + 1, 0);
                        this.layoutRows.Insert(rowIndex + 1, new PdfFlowTableRow());

                        for (int l = 0; l < this.layoutRows[rowIndex].Cells.Count; l++)
                        {
                            if ((object)this.layoutRows[rowIndex].Cells[l] != (object)positionItem.cell)
                            {
                                this.layoutRows[rowIndex + 1].Cells.Add(this.layoutRows[rowIndex].Cells[l]);
                            }
                        }
                    }

                    // Once anchors are marked in the map row after rowIndex, the walk counts
                    // anchors and 0 slots as positions in the new row's Cells. It inserts this
                    // span's lower part at the position of the (i + 1)-th anchor, padding the row
                    // with nulls when it is shorter than that position.
                    this.MarkSplitSpanCells(rowIndex);
                    byte[] row = cellMap[rowIndex + 1];
                    int cellIndex = -1;
                    int spanCount = 0;

                    for (int l = 0; l < row.Length; l++)
                    {
                        if (row[l] == 2)
                        {
                            cellIndex++;
                            spanCount++;

                            if (i == spanCount - 1)
                            {
                                while (cellIndex > this.layoutRows[rowIndex + 1].Cells.Count)
                                {
                                    this.layoutRows[rowIndex + 1].Cells.Add(null);
                                }

                                this.layoutRows[rowIndex + 1].Cells.Insert(cellIndex, newPositionItem2.cell);
                            }
                        }

                        if (row[l] == 0)
                        {
                            cellIndex++;
                        }
                    }

                    // The upper part replaces the span cell in the row where the span starts. If
                    // that row lies above rowIndex, layoutRows first gets the result of that row's
                    // ComputeRowData in its place, and the cell is swapped there.
                    if (positionItem.row == rowIndex)
                    {
                        int index = this.layoutRows[rowIndex].Cells.IndexOf(positionItem.cell);
                        this.layoutRows[rowIndex].Cells[index] = newPositionItem1.cell;
                    }
                    else
                    {
                        PdfFlowTableRow clonedRow = this.layoutRows[positionItem.row].ComputeRowData();
                        int index = this.layoutRows[positionItem.row].Cells.IndexOf(positionItem.cell);
                        this.layoutRows[positionItem.row] = clonedRow;
                        clonedRow.Cells[index] = newPositionItem1.cell;
                    }
                }
            }

            // Spans below rowIndex move down one row to make room for the row inserted here. Their
            // records are the same objects held in the new dictionary, so the shift carries over.
            // After a row split this shift already happened while the spans were sorted.
            if (rowSplit == false && flag)
            {
                foreach (KeyValuePair<PdfFlowTableCell, SpanInfo> item in this.spanCells)
                {
                    if (item.Value.row > rowIndex)
                    {
                        item.Value.row++;
                    }
                }
            }

            this.spanCells = dictionary;

            return flag;
        }

        /// <summary>
        /// Returns the cell drawn at a slot. A span's top-left slot gives the span cell, and any
        /// other slot inside a span gives null. Otherwise it counts the uncovered slots up to the
        /// column and returns the row's cell at that count, or null when the row's Cells is too
        /// short or the indexes lie past the table. Each call scans every span.
        /// </summary>
        private PdfFlowTableCell GetCellAt(int rowIndex, int columnIndex)
        {
            PdfFlowTableCell result = null;

            foreach (KeyValuePair<PdfFlowTableCell, SpanInfo> item in this.spanCells)
            {
                KeyValuePair<PdfFlowTableCell, SpanInfo> keyValuePair = item;

                if (rowIndex >= keyValuePair.Value.row && (rowIndex < keyValuePair.Value.row + keyValuePair.Value.rowSpan) && columnIndex >= keyValuePair.Value.column && columnIndex < (keyValuePair.Value.column + keyValuePair.Value.colSpan))
                {
                    if (rowIndex == keyValuePair.Value.row && columnIndex == keyValuePair.Value.column)
                    {
                        return keyValuePair.Key;
                    }

                    return null;
                }
            }

            if (rowIndex < this.layoutRows.Count && columnIndex < this.columns.Length)
            {
                int num = -1;

                for (int i = 0; i <= columnIndex; i++)
                {
                    if (this.cellMap[rowIndex][i] != 1)
                    {
                        num++;
                    }
                }

                if (num >= 0)
                {
                    if (num < this.layoutRows[rowIndex].Cells.Count)
                    {
                        result = this.layoutRows[rowIndex].Cells[num];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the slots of the cell's row that are 0 or 2, from the left, and stops once the
        /// count equals the cell's index in its row's Cells. It returns that index when the row has
        /// enough such slots, and -1 otherwise, including when the cell is not in its row's Cells.
        /// The cell's row must be in layoutRows.
        /// </summary>
        internal int GetCellPosition(PdfFlowTableCell cell)
        {
            int result = -1;
            int index = this.layoutRows.IndexOf(cell.Row);
            int hit = cell.Row.Cells.IndexOf(cell);

            for (int i = 0; i < this.columns.Length; i++)
            {
                if (this.cellMap[index][i] == 2 || this.cellMap[index][i] == 0)
                {
                    result++;
                }

                if (result == hit)
                {
                    break;
                }
            }

            if (result != hit)
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Splits one row at availableHeight into two rows built cell by cell with Split.
        /// A spanning cell keeps its own cell in the first row and adds nothing to the second,
        /// because SplitSpannedCells handles spans. Returns {first, second} when any cell gave a
        /// usable upper part. Otherwise it returns {null, row}, and the row is moved whole.
        /// </summary>
        internal PdfFlowTableRow[] SplitRow(PdfFlowTableRow row, double availableHeight)
        {
            PdfFlowTableRow newRow1 = new PdfFlowTableRow();
            PdfFlowTableRow newRow2 = new PdfFlowTableRow();

            newRow1.Background = newRow2.Background = row.Background;
            {
                // The cell map and the span lookups are read at the row's position in the layout
                // list.
                int i = row.Table.layoutRows.IndexOf(row);
                bool flag = false;
                PdfFlowTableCell[] cellSet = null;

                for (int j = 0; j < this.columns.Length; j++)
                {
                    PdfFlowTableCell cell = this.GetCellAt(i, j);

                    if (cell != null)
                    {
                        SpanInfo spanInfo = null;
                        double width = this.columnWidths[j];

                        if (this.spanCells.ContainsKey(cell))
                        {
                            spanInfo = this.spanCells[cell];
                            width = spanInfo.width;
                        }

                        int hit = this.layoutRows[i].Cells.IndexOf(cell);

                        // The layout row's index for the cell picks the matching cell in row. A
                        // span cell gets an empty pair, so only non-span cells decide whether the
                        // split gave a usable upper part.
                        if (row.Cells[hit] != null && spanInfo == null)
                        {
                            cellSet = row.Cells[hit].Split(width, availableHeight);
                        }
                        else
                        {
                            cellSet = new PdfFlowTableCell[2];
                        }

                        if (cellSet[0] != null)
                        {
                            flag = flag || !cellSet[0].IsEmpty;
                        }

                        if (spanInfo != null)
                        {
                            cellSet[0] = spanInfo.cell;
                        }

                        newRow1.Cells.Add(cellSet[0]);

                        if (spanInfo == null)
                        {
                            newRow2.Cells.Add(cellSet[1]);
                        }
                    }
                }

                PdfFlowTableRow[] rowSet = new PdfFlowTableRow[2];

                if (flag)
                {
                    rowSet[0] = newRow1;

                    // The cut edge draws no line: cells of the upper row lose their bottom border,
                    // and cells of the lower row lose their top border.
                    for (int j = 0; j < newRow1.Cells.Count; j++)
                    {
                        if (newRow1.Cells[j] != null)
                        {
                            if (newRow1.Cells[j].Borders != null)
                            {
                                if (newRow1.Cells[j].Borders.Bottom != null)
                                {
                                    newRow1.Cells[j].Borders.Bottom = null;
                                    newRow1.Cells[j].Borders.BottomSet = false;
                                }
                            }
                        }
                    }

                    rowSet[1] = newRow2;

                    for (int j = 0; j < newRow2.Cells.Count; j++)
                    {
                        if (newRow2.Cells[j] != null)
                        {
                            if (newRow2.Cells[j].Borders != null)
                            {
                                if (newRow2.Cells[j].Borders.Top != null)
                                {
                                    newRow2.Cells[j].Borders.Top = null;
                                    newRow2.Cells[j].Borders.TopSet = false;
                                }
                            }
                        }
                    }

                    return rowSet;
                }
                else
                {
                    rowSet[0] = null;
                    rowSet[1] = row;

                    // Each cell's Row is set back to row, so lookups through cell.Row, such as
                    // GetCellPosition, find the row that stays in layoutRows.
                    for (int j = 0; j < row.Cells.Count; j++)
                    {
                        if (row.Cells[j] != null)
                        {
                            row.Cells[j].Row = row;
                        }
                    }

                    return rowSet;
                }
            }
        }

        /// <summary>
        /// Tags the table for the structure tree. It creates a Table element if none exists yet and
        /// appends it to parent. Each header row then gets a row element with TH children, and each
        /// body row one with TD children, skipping null cells. It reads rows rather than
        /// layoutRows.
        /// </summary>
        internal override void AttachStructureElements(PdfStructureElement parent)
        {
            if (this.structureElement == null)
            {
                this.structureElement = new PdfStructureElement("Table");
            }

            parent.AppendChild(this.structureElement);

            for (int i = 0; i < this.headerTable.Rows.Count; i++)
            {
                this.headerTable.Rows[i].CreateStructTree(this.structureElement);

                for (int j = 0; j < this.headerTable.Rows[i].Cells.Count; j++)
                {
                    if (this.headerTable.Rows[i].Cells[j] != null)
                    {
                        this.headerTable.Rows[i].Cells[j].CreateStructTree(this.headerTable.Rows[i].StructureElement, new PdfStructureElement("TH"));
                    }
                }
            }

            for (int i = 0; i < this.rows.Count; i++)
            {
                this.rows[i].CreateStructTree(this.structureElement);

                for (int j = 0; j < this.rows[i].Cells.Count; j++)
                {
                    if (this.rows[i].Cells[j] != null)
                    {
                        this.rows[i].Cells[j].CreateStructTree(this.rows[i].StructureElement, new PdfStructureElement("TD"));
                    }
                }
            }
        }
    }
}
