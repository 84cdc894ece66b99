using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Data of the events raised before and after a table cell is drawn.
    /// </summary>
    public class PdfFlowTableCellDrawEventArgs : EventArgs
    {
        internal PdfFlowTableCellDrawEventArgs(PdfPage page, PdfFlowTableCell cell)
        {
            Page = page;
            Cell = cell;
        }

        /// <summary>
        /// Gets the page the cell is drawn on.
        /// </summary>
        public PdfPage Page { get; private set; }

        /// <summary>
        /// Gets the cell.
        /// </summary>
        public PdfFlowTableCell Cell { get; private set; }

        /// <summary>
        /// Gets the box the cell is drawn in.
        /// </summary>
        public PdfVisualRectangle CellBounds { get; internal set; }
    }
}
