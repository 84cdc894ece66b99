using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Base class for the cells of a flow table: spans, inner margins, borders, background and
    /// alignment, with the measuring, splitting and drawing that the table layout calls.
    /// </summary>
    public abstract class PdfFlowTableCell
    {
        /// <summary>
        /// Height measured for <see cref="widthForCellHeight"/>.
        /// </summary>
        protected double cellHeight;

        /// <summary>
        /// Width the cached height was measured for; a new width measures again.
        /// </summary>
        protected double widthForCellHeight = -1;

        /// <summary>
        /// The structure element of the cell (TD or TH) when the document is tagged.
        /// </summary>
        protected PdfStructureElement structureElement;

        private uint colSpan = 1;
        private uint rowSpan = 1;
        private PdfFlowContentMargins innerMargins = new PdfFlowContentMargins();
        private PdfFlowContentBorders borders;
        private PdfFlowContentBorders continuationBorders;
        private PdfBrush background;
        private PdfGraphicAlign horizontalAlign = PdfGraphicAlign.Near;
        private PdfGraphicAlign verticalAlign = PdfGraphicAlign.Near;
        private PdfGraphicAlign? continuationHorizontalAlign;
        private PdfGraphicAlign? continuationVerticalAlign;

        /// <summary>
        /// Gets or sets the number of columns the cell spans (at least 1).
        /// </summary>
        public uint ColSpan
        {
            get { return colSpan; }
            set { colSpan = Math.Max(1u, value); }
        }

        /// <summary>
        /// Gets or sets the number of rows the cell spans (at least 1).
        /// </summary>
        public uint RowSpan
        {
            get { return rowSpan; }
            set { rowSpan = Math.Max(1u, value); }
        }

        /// <summary>
        /// Gets or sets the space between the cell borders and its content.
        /// </summary>
        public PdfFlowContentMargins InnerMargins
        {
            get { return innerMargins; }
            set { innerMargins = value ?? new PdfFlowContentMargins(); }
        }

        /// <summary>
        /// Gets or sets the cell borders. Only the sides that were set are drawn; when null, the
        /// table's border pen is used on all sides.
        /// </summary>
        public PdfFlowContentBorders Borders
        {
            get { return borders; }
            set { borders = value; }
        }

        /// <summary>
        /// Gets or sets the borders of the parts of a cell that continue on a later page; when
        /// null, the continuation parts use <see cref="Borders"/>.
        /// </summary>
        public PdfFlowContentBorders ContinuationBorders
        {
            get { return continuationBorders; }
            set { continuationBorders = value; }
        }

        /// <summary>
        /// Gets or sets the cell background; when null, the row background is used.
        /// </summary>
        public PdfBrush Background
        {
            get { return background; }
            set { background = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the content.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get { return horizontalAlign; }
            set { horizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the content.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get { return verticalAlign; }
            set { verticalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment on continuation pages (defaults to
        /// <see cref="HorizontalAlign"/>).
        /// </summary>
        public PdfGraphicAlign ContinuationHorizontalAlign
        {
            get { return continuationHorizontalAlign ?? horizontalAlign; }
            set { continuationHorizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the vertical alignment on continuation pages (defaults to
        /// <see cref="VerticalAlign"/>).
        /// </summary>
        public PdfGraphicAlign ContinuationVerticalAlign
        {
            get { return continuationVerticalAlign ?? verticalAlign; }
            set { continuationVerticalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the structure element of the cell.
        /// </summary>
        public PdfStructureElement StructureElement
        {
            get { return structureElement; }
            set { structureElement = value; }
        }

        /// <summary>
        /// Gets the row the cell belongs to.
        /// </summary>
        public PdfFlowTableRow Row { get; internal set; }

        /// <summary>
        /// True for a part left without content by a split: it only keeps the cell's place.
        /// </summary>
        internal bool IsEmpty { get; set; }

        /// <summary>
        /// Drawing state of a copied cell; a copy starts not drawn.
        /// </summary>
        internal bool IsDrawn { get; set; }

        /// <summary>
        /// Split state of a copied cell; a copy starts not split.
        /// </summary>
        internal bool IsSplit { get; set; }

        /// <summary>
        /// True for cells that hold images.
        /// </summary>
        internal virtual bool IsImageCell
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a copy of the cell.
        /// </summary>
        internal abstract PdfFlowTableCell Clone();

        /// <summary>
        /// Returns a copy of the cell without its content, which takes the same space.
        /// </summary>
        internal virtual PdfFlowTableCell CreateEmptyClone()
        {
            PdfFlowTableCell cell = Clone();
            cell.IsEmpty = true;
            return cell;
        }

        /// <summary>
        /// Height of an empty cell: the vertical inner margins and the inner halves of the top and
        /// bottom border pens. Derived cells add their content.
        /// </summary>
        internal virtual double GetCellHeight(double width)
        {
            PdfPen top = GetCurrentTopBorderPen();
            PdfPen bottom = GetCurrentBottomBorderPen();
            return InnerMargins.Top + InnerMargins.Bottom + (top != null ? top.Width / 2 : 0) + (bottom != null ? bottom.Width / 2 : 0);
        }

        /// <summary>
        /// Splits the cell at the height into the part that fits and the part that goes on; the
        /// first part is null or empty when nothing fits.
        /// </summary>
        internal abstract PdfFlowTableCell[] Split(double width, double height);

        /// <summary>
        /// Draws the cell in the given box.
        /// </summary>
        internal abstract void Draw(PdfGraphics g, int rowPageCount, double x, double y, double width, double height);

        /// <summary>
        /// Fills the cell box with the cell background, or with the row background when the cell
        /// has none.
        /// </summary>
        internal void DrawBackground(PdfGraphics g, int rowPageCount, double x, double y, double width, double height)
        {
            PdfBrush brush = background ?? (Row != null ? Row.Background : null);
            if (brush != null)
            {
                g.DrawRectangle(brush, x, y, width, height);
            }
        }

        /// <summary>
        /// Draws the sides of the cell box that have a pen.
        /// </summary>
        internal void DrawBorders(PdfGraphics g, PdfPen top, PdfPen right, PdfPen bottom, PdfPen left, double x, double y, double width, double height)
        {
            if (top != null)
            {
                g.DrawLine(top, x, y, x + width, y);
            }
            if (right != null)
            {
                g.DrawLine(right, x + width, y, x + width, y + height);
            }
            if (bottom != null)
            {
                g.DrawLine(bottom, x, y + height, x + width, y + height);
            }
            if (left != null)
            {
                g.DrawLine(left, x, y, x, y + height);
            }
        }

        internal PdfPen GetCurrentTopBorderPen()
        {
            return borders != null ? (borders.TopSet ? borders.Top : null) : TableBorder;
        }

        internal PdfPen GetCurrentRightBorderPen()
        {
            return borders != null ? (borders.RightSet ? borders.Right : null) : TableBorder;
        }

        internal PdfPen GetCurrentBottomBorderPen()
        {
            return borders != null ? (borders.BottomSet ? borders.Bottom : null) : TableBorder;
        }

        internal PdfPen GetCurrentLeftBorderPen()
        {
            return borders != null ? (borders.LeftSet ? borders.Left : null) : TableBorder;
        }

        /// <summary>
        /// The horizontal alignment for the given page of the row: the continuation alignment
        /// after the first page, the normal one on it.
        /// </summary>
        internal PdfGraphicAlign GetCurrentHorizontalAlign(int rowPageCount)
        {
            return rowPageCount > 0 ? ContinuationHorizontalAlign : horizontalAlign;
        }

        /// <summary>
        /// The vertical alignment for the given page of the row.
        /// </summary>
        internal PdfGraphicAlign GetCurrentVerticalAlign(int rowPageCount)
        {
            return rowPageCount > 0 ? ContinuationVerticalAlign : verticalAlign;
        }

        /// <summary>
        /// Tags the cell: its structure element (the given one when it has none) goes under the
        /// row's element.
        /// </summary>
        internal virtual void CreateStructTree(PdfStructureElement rowElement, PdfStructureElement cellElement)
        {
            if (structureElement == null)
            {
                structureElement = cellElement;
            }
            rowElement.AppendChild(structureElement);
        }

        private PdfPen TableBorder
        {
            get { return Row != null && Row.Table != null ? Row.Table.Border : null; }
        }
    }
}
