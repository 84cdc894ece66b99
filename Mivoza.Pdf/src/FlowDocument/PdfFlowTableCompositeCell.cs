/*
 * Implements a table cell whose flow contents are stacked vertically inside its inner margins and
 * half border widths. Its height is the base height plus each item's height at the content width,
 * cached per width. Split never cuts the contents: one part gets all of them and the other is an
 * empty clone. Draw lays each item out again in the space left below the previous one. Copies
 * share the content items but get their own margins, so a split part can zero a margin without
 * touching the source.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// A table cell holding flow contents (text, images, ...), laid out one below the other. The
    /// cell is not cut: when it does not fit, it moves whole to the next page.
    /// </summary>
    public class PdfFlowTableCompositeCell : PdfFlowTableCell
    {
        private PdfFlowContentCollection content;

        public PdfFlowTableCompositeCell()
        {
            content = new PdfFlowContentCollection();
        }

        /// <summary>
        /// Creates a copy of the cell that shares the contents of the source.
        /// </summary>
        public PdfFlowTableCompositeCell(PdfFlowTableCompositeCell source)
            : this()
        {
            // Adds the same item objects to this cell's new collection, so clearing the copy's
            // list leaves the source's list intact.
            for (int i = 0; i < source.content.Count; i++)
            {
                content.Add(source.content[i]);
            }
            Background = source.Background;
            // A fresh margins object, which Split relies on when it zeroes the top or bottom
            // margin of one part.
            InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
            if (source.Borders != null)
            {
                Borders = new PdfFlowContentBorders(source.Borders);
                ContinuationBorders = source.ContinuationBorders;
            }
            HorizontalAlign = source.HorizontalAlign;
            ContinuationHorizontalAlign = source.ContinuationHorizontalAlign;
            VerticalAlign = source.VerticalAlign;
            ContinuationVerticalAlign = source.ContinuationVerticalAlign;
            ColSpan = source.ColSpan;
            RowSpan = source.RowSpan;
        }

        /// <summary>
        /// Gets the contents of the cell.
        /// </summary>
        public PdfFlowContentCollection Content
        {
            get { return content; }
        }

        internal override PdfFlowTableCell Clone()
        {
            return new PdfFlowTableCompositeCell(this);
        }

        internal override PdfFlowTableCell CreateEmptyClone()
        {
            PdfFlowTableCompositeCell cell = new PdfFlowTableCompositeCell(this);
            // The clone keeps the styling and spans of the source; only the contents are dropped.
            cell.content.Clear();
            cell.IsEmpty = true;
            return cell;
        }

        internal override double GetCellHeight(double width)
        {
            // The height is recomputed only when the width differs from the last call; at the same
            // width the cached value is returned.
            if (widthForCellHeight != width)
            {
                widthForCellHeight = width;
                cellHeight = base.GetCellHeight(width);
                double contentWidth = ContentWidth(width);
                for (int i = 0; i < content.Count; i++)
                {
                    if (content[i] != null)
                    {
                        cellHeight += content[i].GetContentHeight(contentWidth, true);
                    }
                }
            }
            return cellHeight;
        }

        internal override PdfFlowTableCell[] Split(double width, double height)
        {
            PdfFlowTableCompositeCell first;
            PdfFlowTableCompositeCell second;
            // The comparison is strict. A cell needing 150 in a height of 200 goes whole into the
            // first part, with an empty second part. At 200 or more the first part is empty and
            // the whole cell moves to the second.
            if (GetCellHeight(width) < height)
            {
                first = new PdfFlowTableCompositeCell(this);
                // The parts meet at the break, so the inner margin at the cut is dropped on each
                // side.
                first.InnerMargins.Bottom = 0;
                second = (PdfFlowTableCompositeCell)CreateEmptyClone();
                second.InnerMargins.Top = 0;
            }
            else
            {
                first = (PdfFlowTableCompositeCell)CreateEmptyClone();
                first.InnerMargins.Bottom = 0;
                second = new PdfFlowTableCompositeCell(this);
                second.InnerMargins.Top = 0;
            }
            // Both parts point at the same structure element, so the tagged structure holds one
            // cell for them.
            first.StructureElement = structureElement;
            second.StructureElement = structureElement;
            return new PdfFlowTableCell[] { first, second };
        }

        internal override void Draw(PdfGraphics g, int rowPageCount, double x, double y, double width, double height)
        {
            DrawBackground(g, rowPageCount, x, y, width, height);

            PdfPen topPen = GetCurrentTopBorderPen();
            PdfPen rightPen = GetCurrentRightBorderPen();
            PdfPen bottomPen = GetCurrentBottomBorderPen();
            PdfPen leftPen = GetCurrentLeftBorderPen();
            DrawBorders(g, topPen, rightPen, bottomPen, leftPen, x, y, width, height);

            // The content box lies inside the inner margins and half of each present border pen's
            // width, as in ContentWidth.
            double left = x + InnerMargins.Left + (leftPen != null ? leftPen.Width / 2 : 0);
            double top = y + InnerMargins.Top + (topPen != null ? topPen.Width / 2 : 0);
            double contentWidth = ContentWidth(width);
            double bottom = y + height - InnerMargins.Bottom - (bottomPen != null ? bottomPen.Width / 2 : 0);

            // The contents are drawn one below the other, each laid out afresh in the space left.
            for (int i = 0; i < content.Count; i++)
            {
                PdfFlowContent item = content[i];
                if (item == null)
                {
                    continue;
                }
                PdfVisualRectangle[] bounds = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
                double usedHeight = 0;
                // Each item is reset and laid out in the height left, bottom - top. Only a layout
                // status of 0 or 1 draws the item and moves top down by the height it used, so
                // items with other results take no space.
                item.ResetLayout();
                int status = item.LayoutContent(left, top, contentWidth, bottom - top, bounds, ref usedHeight);
                if (status == 0 || status == 1)
                {
                    item.DrawContent(g, left, top, contentWidth, bottom - top, bounds);
                    top += usedHeight;
                }
            }
        }

        internal override void CreateStructTree(PdfStructureElement rowElement, PdfStructureElement cellElement)
        {
            base.CreateStructTree(rowElement, cellElement);
            for (int i = 0; i < content.Count; i++)
            {
                if (content[i] != null)
                {
                    // Runs after the base call and attaches each item's structure elements under
                    // the cell's structureElement.
                    content[i].AttachStructureElements(structureElement);
                }
            }
        }

        private double ContentWidth(double width)
        {
            PdfPen leftPen = GetCurrentLeftBorderPen();
            PdfPen rightPen = GetCurrentRightBorderPen();
            // Width 100, margins 5 and 5, and 1-point left and right pens give 100 - 5 - 5 - 0.5 -
            // 0.5 = 89; a missing pen subtracts nothing.
            return width - InnerMargins.Left - InnerMargins.Right - (leftPen != null ? leftPen.Width / 2 : 0) - (rightPen != null ? rightPen.Width / 2 : 0);
        }
    }
}
